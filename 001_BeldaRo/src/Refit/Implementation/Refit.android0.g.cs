namespace Refit.Implementation {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    using Refit;
    using BeldaRo.Abstractions;
    using BeldaRo.Data.Configuration;
    using BeldaRo.Data.ConfigurationStatesOutput;
    using BeldaRo.Data.Notification;
    using BeldaRo.Data.Payer.BranchesOutput;
    using BeldaRo.Data.Payer.GetBanksOutput;
    using BeldaRo.Data.Payer.PayerCitiesOutput;
    using BeldaRo.Data.Payer.PayerOutput;
    using BeldaRo.Data.Payment;
    using BeldaRo.Data.Pricing.BestRatesOutput;
    using BeldaRo.Data.Pricing.DeliveryMethodsOutput;
    using BeldaRo.Data.Pricing.FeeRatesOutput;
    using BeldaRo.Data.Pricing;
    using BeldaRo.Data.Pricing.PromoCodeOutput;
    using BeldaRo.Data.Pricing.PromoCodeInput;
    using BeldaRo.Data.Pricing.TerritoryTmpOutput;
    using BeldaRo.Data.Recipients.NewBankAccountOutput;
    using BeldaRo.Data.Recipients.NewBankAccountInput;
    using BeldaRo.Data.Recipients.NotifyOutput;
    using BeldaRo.Data.Recipients.RecipientAddInput;
    using BeldaRo.Data.Recipients.RecipientDeleteInput;
    using BeldaRo.Data.Recipients.RecipientIdTypeNumberOutput;
    using BeldaRo.Data.Recipients.RecipientIdTypeNumberInput;
    using BeldaRo.Data.Recipients.RecipientsOutput;
    using BeldaRo.Data.Recipients.RecipientUpdateOutput;
    using BeldaRo.Data.Recipients.SavedBankAccountsOutput;
    using BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput;
    using BeldaRo.Data.Senders.AdditionalInfoInput;
    using BeldaRo.Data.Senders.AdditionalInfoOutput;
    using BeldaRo.Data.Senders.IdTypesOutput;
    using BeldaRo.Data.Senders.IncomeTypesOutput;
    using BeldaRo.Data.Senders.NewPaymentMethodsOutput;
    using BeldaRo.Data.Senders.PaymentOption;
    using BeldaRo.Data.Senders.ProfileOutput;
    using BeldaRo.Data.Senders.SaveProfileInput;
    using BeldaRo.Data.Senders.SaveProfileOutput;
    using BeldaRo.Data.Senders.TransactionDetailOutput;
    using BeldaRo.Data.Senders.TransactionsOutput;
    using BeldaRo.Data.User.AllowNotificationInput;
    using BeldaRo.Data.User.AllowNotificationOutput;
    using BeldaRo.Data.User.CompleteResetPasswordInput;
    using BeldaRo.Data.User.CompleteResetPasswordOutput;
    using BeldaRo.Data.User.DeleteUserResponse;
    using BeldaRo.Data.User.InitRegistrationInput;
    using BeldaRo.Data.User.InitRegistrationOutput;
    using BeldaRo.Data.User.LoginInput;
    using BeldaRo.Data.User.LoginOutput;
    using BeldaRo.Data.User.PasswordRequirementsOutput;
    using BeldaRo.Data.User.PhoneRequirementsOutput;
    using BeldaRo.Data.User.RecipientsDetailOutput;
    using BeldaRo.Data.User.ReVerifyCodeOutput;
    using BeldaRo.Data.User.ResendVerifyCodeEditPhoneOutput;
    using BeldaRo.Data.User.ResendVerifyCodeOutput;
    using BeldaRo.Data.User.StartResetPasswordInput;
    using BeldaRo.Data.User.StartResetPasswordOutput;
    using BeldaRo.Data.User.ValidateEmailOutput;
    using BeldaRo.Data.User.ValidateRegistrationInput;
    using BeldaRo.Data.User.ValidateRegistrationOutput;
    using BeldaRo.Data.User.ValidateResetPasswordInput;
    using BeldaRo.Data.User.ValidateResetPasswordOutput;
    using BeldaRo.Data.User.VerifyCodeInput;
    using BeldaRo.Data.User.VerifyCodeOutput;
    using BeldaRo.Data.Wire.BranchInput;
    using BeldaRo.Data.Wire.BranchOutput;
    using BeldaRo.Data.Wire.PayerPatchInput;
    using BeldaRo.Data.Wire.PayerPatchOutput;
    using BeldaRo.Data.Wire.PaymentMethodInput;
    using BeldaRo.Data.Wire.PaymentMethodOutput;
    using BeldaRo.Data.Wire.PostPaymentInput;
    using BeldaRo.Data.Wire.PostPaymentOutput;
    using BeldaRo.Data.Wire.RecipientBankAccountPatchInput;
    using BeldaRo.Data.Wire.RecipientBankAccountPatchOutput;
    using BeldaRo.Data.Wire.RecipientPatchInput;
    using BeldaRo.Data.Wire.RecipientPatchOutput;
    using BeldaRo.Data.Wire.SummaryOutput;
    using BeldaRo.Data.Wire.WireInput;
    using BeldaRo.Data.Wire.WireOutput;
    using BeldaRo.Data.Wire.WireValidateInput;
    using BeldaRo.Data.Wire.WireValidateOutput;
    using BeldaRo.Data.Media.PromotionBannerOutput;
    using BeldaRo.Models;
    using System.Threading;
    using BeldaRo.Data.Senders;

    [EditorBrowsable(EditorBrowsableState.Never)]
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    [global::BeldaRoRefitInternalGenerated.Preserve]
    [Obfuscation(Exclude=true)]
    static class GeneratedBeldaRo {

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BeldaRoRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        class BeldaRoAbstractionsIConfigurationApiService : BeldaRo.Abstractions.IConfigurationApiService
        {
            readonly IRequestBuilder requestBuilder;

            
            public System.Net.Http.HttpClient Client { get; }
            public BeldaRoAbstractionsIConfigurationApiService(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            
                
                
            public Task<List<CitiesOutput>> GetCities(String CountryAbbr, String State, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { CountryAbbr, State, apiKey, languageid };
                return ((Task<List<CitiesOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetCities", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Configuration.ConfigValueOutput.ConfigValueOutput> GetConfigValue(String Key, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { Key, apiKey, languageid };
                return ((Task<BeldaRo.Data.Configuration.ConfigValueOutput.ConfigValueOutput>)requestBuilder.BuildRestResultFuncForMethod("GetConfigValue", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<StatesOutput>> GetStates(String CountryAbbr, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { CountryAbbr, apiKey, languageid };
                return ((Task<List<StatesOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetStates", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Configuration.CountriesOutput.CountriesConfig> GetCountriesConfig(String apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<BeldaRo.Data.Configuration.CountriesOutput.CountriesConfig>)requestBuilder.BuildRestResultFuncForMethod("GetCountriesConfig", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<LastVersionAvailableOutput> GetLastMobileVersionAvailable(Int32 OsId, String Version, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { OsId, Version, apiKey, languageid };
                return ((Task<LastVersionAvailableOutput>)requestBuilder.BuildRestResultFuncForMethod("GetLastMobileVersionAvailable", new Type[] { typeof(Int32), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }
            Task<System.Collections.Generic.List<BeldaRo.Data.Configuration.CitiesOutput>> global::BeldaRo.Abstractions.IConfigurationApiService.GetCities(string CountryAbbr, string State, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { CountryAbbr, State, apiKey, languageid };
                return ((Task<List<CitiesOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetCities", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Configuration.ConfigValueOutput.ConfigValueOutput> global::BeldaRo.Abstractions.IConfigurationApiService.GetConfigValue(string Key, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { Key, apiKey, languageid };
                return ((Task<BeldaRo.Data.Configuration.ConfigValueOutput.ConfigValueOutput>)requestBuilder.BuildRestResultFuncForMethod("GetConfigValue", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.ConfigurationStatesOutput.StatesOutput>> global::BeldaRo.Abstractions.IConfigurationApiService.GetStates(string CountryAbbr, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { CountryAbbr, apiKey, languageid };
                return ((Task<List<StatesOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetStates", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Configuration.CountriesOutput.CountriesConfig> global::BeldaRo.Abstractions.IConfigurationApiService.GetCountriesConfig(string apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<BeldaRo.Data.Configuration.CountriesOutput.CountriesConfig>)requestBuilder.BuildRestResultFuncForMethod("GetCountriesConfig", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Configuration.LastVersionAvailableOutput> global::BeldaRo.Abstractions.IConfigurationApiService.GetLastMobileVersionAvailable(Int32 OsId, string Version, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { OsId, Version, apiKey, languageid };
                return ((Task<LastVersionAvailableOutput>)requestBuilder.BuildRestResultFuncForMethod("GetLastMobileVersionAvailable", new Type[] { typeof(Int32), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BeldaRoRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        class BeldaRoAbstractionsIMediaApiService : BeldaRo.Abstractions.IMediaApiService
        {
            readonly IRequestBuilder requestBuilder;

            
            public System.Net.Http.HttpClient Client { get; }
            public BeldaRoAbstractionsIMediaApiService(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            
                
                
            public Task<String> GetCountry(Int32 RecipientId, String CountryAbbr, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { RecipientId, CountryAbbr, apiKey, languageid };
                return ((Task<String>)requestBuilder.BuildRestResultFuncForMethod("GetCountry", new Type[] { typeof(Int32), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<String> PostCountry(String CountryAbbr, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { CountryAbbr, apiKey, languageid };
                return ((Task<String>)requestBuilder.BuildRestResultFuncForMethod("PostCountry", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<BeldaRo.Data.Media.PromotionBannerOutput.PromotionBannerOutput>> GetPromotionBanner(Int32 DeviceTypeId, String DeviceTime, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { DeviceTypeId, DeviceTime, apiKey, languageid };
                return ((Task<List<BeldaRo.Data.Media.PromotionBannerOutput.PromotionBannerOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetPromotionBanner", new Type[] { typeof(Int32), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Configuration.GetRecipientOutput.GetRecipientOutput> GetRecipient(String[] RecipientIds, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { RecipientIds, apiKey, languageid };
                return ((Task<BeldaRo.Data.Configuration.GetRecipientOutput.GetRecipientOutput>)requestBuilder.BuildRestResultFuncForMethod("GetRecipient", new Type[] { typeof(String[]), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<String> PostRecipient(Int32 RecipientId, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { RecipientId, apiKey, languageid };
                return ((Task<String>)requestBuilder.BuildRestResultFuncForMethod("PostRecipient", new Type[] { typeof(Int32), typeof(String), typeof(Int32) })(Client, arguments));
            }
            Task<string> global::BeldaRo.Abstractions.IMediaApiService.GetCountry(Int32 RecipientId, string CountryAbbr, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { RecipientId, CountryAbbr, apiKey, languageid };
                return ((Task<String>)requestBuilder.BuildRestResultFuncForMethod("GetCountry", new Type[] { typeof(Int32), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<string> global::BeldaRo.Abstractions.IMediaApiService.PostCountry(string CountryAbbr, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { CountryAbbr, apiKey, languageid };
                return ((Task<String>)requestBuilder.BuildRestResultFuncForMethod("PostCountry", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.Media.PromotionBannerOutput.PromotionBannerOutput>> global::BeldaRo.Abstractions.IMediaApiService.GetPromotionBanner(Int32 DeviceTypeId, string DeviceTime, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { DeviceTypeId, DeviceTime, apiKey, languageid };
                return ((Task<List<PromotionBannerOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetPromotionBanner", new Type[] { typeof(Int32), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Configuration.GetRecipientOutput.GetRecipientOutput> global::BeldaRo.Abstractions.IMediaApiService.GetRecipient(string[] RecipientIds, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { RecipientIds, apiKey, languageid };
                return ((Task<BeldaRo.Data.Configuration.GetRecipientOutput.GetRecipientOutput>)requestBuilder.BuildRestResultFuncForMethod("GetRecipient", new Type[] { typeof(String[]), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<string> global::BeldaRo.Abstractions.IMediaApiService.PostRecipient(Int32 RecipientId, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { RecipientId, apiKey, languageid };
                return ((Task<String>)requestBuilder.BuildRestResultFuncForMethod("PostRecipient", new Type[] { typeof(Int32), typeof(String), typeof(Int32) })(Client, arguments));
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BeldaRoRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        class BeldaRoAbstractionsINotificationsApiService : BeldaRo.Abstractions.INotificationsApiService
        {
            readonly IRequestBuilder requestBuilder;

            
            public System.Net.Http.HttpClient Client { get; }
            public BeldaRoAbstractionsINotificationsApiService(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            
                
                
            public Task<ResponseRegistreDevice> registerDevice(String apiKey, String WebAgentUserId, Int32 TypeId, String DeviceId, String Handle, Int32 languageid)
            {
                var arguments = new object[] { apiKey, WebAgentUserId, TypeId, DeviceId, Handle, languageid };
                return ((Task<ResponseRegistreDevice>)requestBuilder.BuildRestResultFuncForMethod("registerDevice", new Type[] { typeof(String), typeof(String), typeof(Int32), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<ResponseSinglePushNotification> singlePushNotification(String apiKey, String DeviceId, String MessageBody, String MessageTitle, Int32 languageid)
            {
                var arguments = new object[] { apiKey, DeviceId, MessageBody, MessageTitle, languageid };
                return ((Task<ResponseSinglePushNotification>)requestBuilder.BuildRestResultFuncForMethod("singlePushNotification", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }
            Task<BeldaRo.Data.Notification.ResponseRegistreDevice> global::BeldaRo.Abstractions.INotificationsApiService.registerDevice(string apiKey, string WebAgentUserId, Int32 TypeId, string DeviceId, string Handle, Int32 languageid)
            {
                var arguments = new object[] { apiKey, WebAgentUserId, TypeId, DeviceId, Handle, languageid };
                return ((Task<ResponseRegistreDevice>)requestBuilder.BuildRestResultFuncForMethod("registerDevice", new Type[] { typeof(String), typeof(String), typeof(Int32), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Notification.ResponseSinglePushNotification> global::BeldaRo.Abstractions.INotificationsApiService.singlePushNotification(string apiKey, string DeviceId, string MessageBody, string MessageTitle, Int32 languageid)
            {
                var arguments = new object[] { apiKey, DeviceId, MessageBody, MessageTitle, languageid };
                return ((Task<ResponseSinglePushNotification>)requestBuilder.BuildRestResultFuncForMethod("singlePushNotification", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BeldaRoRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        class BeldaRoAbstractionsIPayersApiService : BeldaRo.Abstractions.IPayersApiService
        {
            readonly IRequestBuilder requestBuilder;

            
            public System.Net.Http.HttpClient Client { get; }
            public BeldaRoAbstractionsIPayersApiService(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            
                
                
            public Task<BeldaRo.Data.Payer.PayerCitiesOutput.PayerCitiesOutput> GetPayerCities(String apiKey, String bearerToken, String PreparationId, String DestCountryAbbr, String DestCity, Int32? TranTypeId, String DeliveryType, Double? OriAmount, String OriCurrency, Double? DestAmount, String DestCurrency, Int32? PageSize, Int32? PageIndex, String OrderBy, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PreparationId, DestCountryAbbr, DestCity, TranTypeId, DeliveryType, OriAmount, OriCurrency, DestAmount, DestCurrency, PageSize, PageIndex, OrderBy, languageid };
                return ((Task<BeldaRo.Data.Payer.PayerCitiesOutput.PayerCitiesOutput>)requestBuilder.BuildRestResultFuncForMethod("GetPayerCities", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(Int32?), typeof(String), typeof(Double?), typeof(String), typeof(Double?), typeof(String), typeof(Int32?), typeof(Int32?), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<BeldaRo.Data.Payer.PayerOutput.PayerOutput>> GetPayerByStateCity(String apiKey, String bearerToken, CancellationToken cancellationToken, String PreparationId, String DestCountryAbbr, String DestCity, Int32? TranTypeId, String DeliveryType, Double? OriAmount, String OriCurrency, Double? DestAmount, String DestCurrency, String DestState, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, cancellationToken, PreparationId, DestCountryAbbr, DestCity, TranTypeId, DeliveryType, OriAmount, OriCurrency, DestAmount, DestCurrency, DestState, languageid };
                return ((Task<List<BeldaRo.Data.Payer.PayerOutput.PayerOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetPayerByStateCity", new Type[] { typeof(String), typeof(String), typeof(CancellationToken), typeof(String), typeof(String), typeof(String), typeof(Int32?), typeof(String), typeof(Double?), typeof(String), typeof(Double?), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Payer.BranchesOutput.BranchesOutput> GetPayerBranches(String apiKey, String bearerToken, CancellationToken cancellationToken, String PreparationId, String DestCountryAbbr, Int32? TranTypeId, String DeliveryType, Double? OriAmount, String OriCurrency, Double? DestAmount, String DestCurrency, String DestState, String DestCity, String AgPayerCode, Int32? PageSize, Int32? PageIndex, String OrderBy, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, cancellationToken, PreparationId, DestCountryAbbr, TranTypeId, DeliveryType, OriAmount, OriCurrency, DestAmount, DestCurrency, DestState, DestCity, AgPayerCode, PageSize, PageIndex, OrderBy, languageid };
                return ((Task<BeldaRo.Data.Payer.BranchesOutput.BranchesOutput>)requestBuilder.BuildRestResultFuncForMethod("GetPayerBranches", new Type[] { typeof(String), typeof(String), typeof(CancellationToken), typeof(String), typeof(String), typeof(Int32?), typeof(String), typeof(Double?), typeof(String), typeof(Double?), typeof(String), typeof(String), typeof(String), typeof(String), typeof(Int32?), typeof(Int32?), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Payer.GetBanksOutput.GetBanksOutput> GetBanks(String apiKey, String bearerToken, String PreparationId, String DestCountryAbbr, Double? OriAmount, String OriCurrency, Double? DestAmount, String DestCurrency, Int32? PageSize, Int32? PageIndex, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PreparationId, DestCountryAbbr, OriAmount, OriCurrency, DestAmount, DestCurrency, PageSize, PageIndex, languageid };
                return ((Task<BeldaRo.Data.Payer.GetBanksOutput.GetBanksOutput>)requestBuilder.BuildRestResultFuncForMethod("GetBanks", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(Double?), typeof(String), typeof(Double?), typeof(String), typeof(Int32?), typeof(Int32?), typeof(Int32) })(Client, arguments));
            }
            Task<BeldaRo.Data.Payer.PayerCitiesOutput.PayerCitiesOutput> global::BeldaRo.Abstractions.IPayersApiService.GetPayerCities(string apiKey, string bearerToken, string PreparationId, string DestCountryAbbr, string DestCity, Int32? TranTypeId, string DeliveryType, Double? OriAmount, string OriCurrency, Double? DestAmount, string DestCurrency, Int32? PageSize, Int32? PageIndex, string OrderBy, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PreparationId, DestCountryAbbr, DestCity, TranTypeId, DeliveryType, OriAmount, OriCurrency, DestAmount, DestCurrency, PageSize, PageIndex, OrderBy, languageid };
                return ((Task<BeldaRo.Data.Payer.PayerCitiesOutput.PayerCitiesOutput>)requestBuilder.BuildRestResultFuncForMethod("GetPayerCities", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(Int32?), typeof(String), typeof(Double?), typeof(String), typeof(Double?), typeof(String), typeof(Int32?), typeof(Int32?), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.Payer.PayerOutput.PayerOutput>> global::BeldaRo.Abstractions.IPayersApiService.GetPayerByStateCity(string apiKey, string bearerToken, System.Threading.CancellationToken cancellationToken, string PreparationId, string DestCountryAbbr, string DestCity, Int32? TranTypeId, string DeliveryType, Double? OriAmount, string OriCurrency, Double? DestAmount, string DestCurrency, string DestState, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, cancellationToken, PreparationId, DestCountryAbbr, DestCity, TranTypeId, DeliveryType, OriAmount, OriCurrency, DestAmount, DestCurrency, DestState, languageid };
                return ((Task<List<BeldaRo.Data.Payer.PayerOutput.PayerOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetPayerByStateCity", new Type[] { typeof(String), typeof(String), typeof(CancellationToken), typeof(String), typeof(String), typeof(String), typeof(Int32?), typeof(String), typeof(Double?), typeof(String), typeof(Double?), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Payer.BranchesOutput.BranchesOutput> global::BeldaRo.Abstractions.IPayersApiService.GetPayerBranches(string apiKey, string bearerToken, System.Threading.CancellationToken cancellationToken, string PreparationId, string DestCountryAbbr, Int32? TranTypeId, string DeliveryType, Double? OriAmount, string OriCurrency, Double? DestAmount, string DestCurrency, string DestState, string DestCity, string AgPayerCode, Int32? PageSize, Int32? PageIndex, string OrderBy, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, cancellationToken, PreparationId, DestCountryAbbr, TranTypeId, DeliveryType, OriAmount, OriCurrency, DestAmount, DestCurrency, DestState, DestCity, AgPayerCode, PageSize, PageIndex, OrderBy, languageid };
                return ((Task<BeldaRo.Data.Payer.BranchesOutput.BranchesOutput>)requestBuilder.BuildRestResultFuncForMethod("GetPayerBranches", new Type[] { typeof(String), typeof(String), typeof(CancellationToken), typeof(String), typeof(String), typeof(Int32?), typeof(String), typeof(Double?), typeof(String), typeof(Double?), typeof(String), typeof(String), typeof(String), typeof(String), typeof(Int32?), typeof(Int32?), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Payer.GetBanksOutput.GetBanksOutput> global::BeldaRo.Abstractions.IPayersApiService.GetBanks(string apiKey, string bearerToken, string PreparationId, string DestCountryAbbr, Double? OriAmount, string OriCurrency, Double? DestAmount, string DestCurrency, Int32? PageSize, Int32? PageIndex, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PreparationId, DestCountryAbbr, OriAmount, OriCurrency, DestAmount, DestCurrency, PageSize, PageIndex, languageid };
                return ((Task<BeldaRo.Data.Payer.GetBanksOutput.GetBanksOutput>)requestBuilder.BuildRestResultFuncForMethod("GetBanks", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(Double?), typeof(String), typeof(Double?), typeof(String), typeof(Int32?), typeof(Int32?), typeof(Int32) })(Client, arguments));
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BeldaRoRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        class BeldaRoAbstractionsIPaymentsApiService : BeldaRo.Abstractions.IPaymentsApiService
        {
            readonly IRequestBuilder requestBuilder;

            
            public System.Net.Http.HttpClient Client { get; }
            public BeldaRoAbstractionsIPaymentsApiService(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            
                
                
            public Task<BeldaRo.Data.Payment.AuthorizationOutput> PaymentReverseAuthorization(String apiKey, String bearerToken, BeldaRo.Data.Payment.AuthorizationInput input, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, input, languageid };
                return ((Task<BeldaRo.Data.Payment.AuthorizationOutput>)requestBuilder.BuildRestResultFuncForMethod("PaymentReverseAuthorization", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Payment.AuthorizationInput), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Abstractions.SignatureOutput> PaymentMethod(String Digest, String apiKey, String bearerToken, String RequestType, String Url)
            {
                var arguments = new object[] { Digest, apiKey, bearerToken, RequestType, Url };
                return ((Task<BeldaRo.Abstractions.SignatureOutput>)requestBuilder.BuildRestResultFuncForMethod("PaymentMethod", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(String) })(Client, arguments));
            }
            Task<BeldaRo.Data.Payment.AuthorizationOutput> global::BeldaRo.Abstractions.IPaymentsApiService.PaymentReverseAuthorization(string apiKey, string bearerToken, BeldaRo.Data.Payment.AuthorizationInput input, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, input, languageid };
                return ((Task<BeldaRo.Data.Payment.AuthorizationOutput>)requestBuilder.BuildRestResultFuncForMethod("PaymentReverseAuthorization", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Payment.AuthorizationInput), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Abstractions.SignatureOutput> global::BeldaRo.Abstractions.IPaymentsApiService.PaymentMethod(string Digest, string apiKey, string bearerToken, string RequestType, string Url)
            {
                var arguments = new object[] { Digest, apiKey, bearerToken, RequestType, Url };
                return ((Task<BeldaRo.Abstractions.SignatureOutput>)requestBuilder.BuildRestResultFuncForMethod("PaymentMethod", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(String) })(Client, arguments));
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BeldaRoRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        class BeldaRoAbstractionsIPricingApiService : BeldaRo.Abstractions.IPricingApiService
        {
            readonly IRequestBuilder requestBuilder;

            
            public System.Net.Http.HttpClient Client { get; }
            public BeldaRoAbstractionsIPricingApiService(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            
                
                
            public Task<List<BeldaRo.Data.Pricing.BestRatesOutput.BestRatesOutput>> GetBestRates(String apiKey, String command, Int32 languageid)
            {
                var arguments = new object[] { apiKey, command, languageid };
                return ((Task<List<BeldaRo.Data.Pricing.BestRatesOutput.BestRatesOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetBestRates", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Pricing.LocationOutput> ValidateLocation(String apiKey, String IpAddress, Double? Latitude, Double? Longitude, Int32 languageid)
            {
                var arguments = new object[] { apiKey, IpAddress, Latitude, Longitude, languageid };
                return ((Task<BeldaRo.Data.Pricing.LocationOutput>)requestBuilder.BuildRestResultFuncForMethod("ValidateLocation", new Type[] { typeof(String), typeof(String), typeof(Double?), typeof(Double?), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Pricing.TerritoryTmpOutput.TerritoryTmpOutput> GetTerritoryValidation(String apiKey, String hash, Int32 languageid)
            {
                var arguments = new object[] { apiKey, hash, languageid };
                return ((Task<BeldaRo.Data.Pricing.TerritoryTmpOutput.TerritoryTmpOutput>)requestBuilder.BuildRestResultFuncForMethod("GetTerritoryValidation", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Pricing.DeliveryMethodsOutput.DeliveryMethodsOutput> GetDeliveryMethodOptions(String OriCountryAbbr, String OriCurrency, String DestCountryAbbr, String DestCurrency, String OriStateAbbr, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { OriCountryAbbr, OriCurrency, DestCountryAbbr, DestCurrency, OriStateAbbr, apiKey, languageid };
                return ((Task<BeldaRo.Data.Pricing.DeliveryMethodsOutput.DeliveryMethodsOutput>)requestBuilder.BuildRestResultFuncForMethod("GetDeliveryMethodOptions", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Pricing.FeeRatesOutput.FeeRatesOutput> GetFeeRates(String PreparationId, String DestCountryAbbr, String DestCurrency, String OriCountryAbbr, String OriStateAbbr, String StyleId, String TranTypeId, String DeliveryType, String OriCurrency, String ChannelId, String apiKey, String OriAmount, String DestAmount, Int32? SenderPaymentMethodId, String AgPayerCode, Int32 languageid)
            {
                var arguments = new object[] { PreparationId, DestCountryAbbr, DestCurrency, OriCountryAbbr, OriStateAbbr, StyleId, TranTypeId, DeliveryType, OriCurrency, ChannelId, apiKey, OriAmount, DestAmount, SenderPaymentMethodId, AgPayerCode, languageid };
                return ((Task<BeldaRo.Data.Pricing.FeeRatesOutput.FeeRatesOutput>)requestBuilder.BuildRestResultFuncForMethod("GetFeeRates", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(Int32?), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<BeldaRo.Data.Configuration.CountriesOutput.CountriesOutput>> GetCountries(String CountryAbbr, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { CountryAbbr, apiKey, languageid };
                return ((Task<List<BeldaRo.Data.Configuration.CountriesOutput.CountriesOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetCountries", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<PricingStateOutput>> GetPricingStates(String CountryAbbr, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { CountryAbbr, apiKey, languageid };
                return ((Task<List<PricingStateOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetPricingStates", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Pricing.TerritoryTmpOutput.TerritoryTmpOutput> GetTerritoryValidationTmp(String apiKey, String ipAddress, Int32 languageid)
            {
                var arguments = new object[] { apiKey, ipAddress, languageid };
                return ((Task<BeldaRo.Data.Pricing.TerritoryTmpOutput.TerritoryTmpOutput>)requestBuilder.BuildRestResultFuncForMethod("GetTerritoryValidationTmp", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Pricing.PromoCodeOutput.PromoCodeOutput> ApplyPromoCode(String apiKey, String bearerToken, BeldaRo.Data.Pricing.PromoCodeInput.PromoCodeInput promoCodeInput, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, promoCodeInput, languageid };
                return ((Task<BeldaRo.Data.Pricing.PromoCodeOutput.PromoCodeOutput>)requestBuilder.BuildRestResultFuncForMethod("ApplyPromoCode", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Pricing.PromoCodeInput.PromoCodeInput), typeof(Int32) })(Client, arguments));
            }
            Task<System.Collections.Generic.List<BeldaRo.Data.Pricing.BestRatesOutput.BestRatesOutput>> global::BeldaRo.Abstractions.IPricingApiService.GetBestRates(string apiKey, string command, Int32 languageid)
            {
                var arguments = new object[] { apiKey, command, languageid };
                return ((Task<List<BeldaRo.Data.Pricing.BestRatesOutput.BestRatesOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetBestRates", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Pricing.LocationOutput> global::BeldaRo.Abstractions.IPricingApiService.ValidateLocation(string apiKey, string IpAddress, Double? Latitude, Double? Longitude, Int32 languageid)
            {
                var arguments = new object[] { apiKey, IpAddress, Latitude, Longitude, languageid };
                return ((Task<BeldaRo.Data.Pricing.LocationOutput>)requestBuilder.BuildRestResultFuncForMethod("ValidateLocation", new Type[] { typeof(String), typeof(String), typeof(Double?), typeof(Double?), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Pricing.TerritoryTmpOutput.TerritoryTmpOutput> global::BeldaRo.Abstractions.IPricingApiService.GetTerritoryValidation(string apiKey, string hash, Int32 languageid)
            {
                var arguments = new object[] { apiKey, hash, languageid };
                return ((Task<BeldaRo.Data.Pricing.TerritoryTmpOutput.TerritoryTmpOutput>)requestBuilder.BuildRestResultFuncForMethod("GetTerritoryValidation", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Pricing.DeliveryMethodsOutput.DeliveryMethodsOutput> global::BeldaRo.Abstractions.IPricingApiService.GetDeliveryMethodOptions(string OriCountryAbbr, string OriCurrency, string DestCountryAbbr, string DestCurrency, string OriStateAbbr, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { OriCountryAbbr, OriCurrency, DestCountryAbbr, DestCurrency, OriStateAbbr, apiKey, languageid };
                return ((Task<BeldaRo.Data.Pricing.DeliveryMethodsOutput.DeliveryMethodsOutput>)requestBuilder.BuildRestResultFuncForMethod("GetDeliveryMethodOptions", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Pricing.FeeRatesOutput.FeeRatesOutput> global::BeldaRo.Abstractions.IPricingApiService.GetFeeRates(string PreparationId, string DestCountryAbbr, string DestCurrency, string OriCountryAbbr, string OriStateAbbr, string StyleId, string TranTypeId, string DeliveryType, string OriCurrency, string ChannelId, string apiKey, string OriAmount, string DestAmount, Int32? SenderPaymentMethodId, string AgPayerCode, Int32 languageid)
            {
                var arguments = new object[] { PreparationId, DestCountryAbbr, DestCurrency, OriCountryAbbr, OriStateAbbr, StyleId, TranTypeId, DeliveryType, OriCurrency, ChannelId, apiKey, OriAmount, DestAmount, SenderPaymentMethodId, AgPayerCode, languageid };
                return ((Task<BeldaRo.Data.Pricing.FeeRatesOutput.FeeRatesOutput>)requestBuilder.BuildRestResultFuncForMethod("GetFeeRates", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(String), typeof(Int32?), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.Configuration.CountriesOutput.CountriesOutput>> global::BeldaRo.Abstractions.IPricingApiService.GetCountries(string CountryAbbr, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { CountryAbbr, apiKey, languageid };
                return ((Task<List<BeldaRo.Data.Configuration.CountriesOutput.CountriesOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetCountries", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.Pricing.PricingStateOutput>> global::BeldaRo.Abstractions.IPricingApiService.GetPricingStates(string CountryAbbr, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { CountryAbbr, apiKey, languageid };
                return ((Task<List<PricingStateOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetPricingStates", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Pricing.TerritoryTmpOutput.TerritoryTmpOutput> global::BeldaRo.Abstractions.IPricingApiService.GetTerritoryValidationTmp(string apiKey, string ipAddress, Int32 languageid)
            {
                var arguments = new object[] { apiKey, ipAddress, languageid };
                return ((Task<BeldaRo.Data.Pricing.TerritoryTmpOutput.TerritoryTmpOutput>)requestBuilder.BuildRestResultFuncForMethod("GetTerritoryValidationTmp", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Pricing.PromoCodeOutput.PromoCodeOutput> global::BeldaRo.Abstractions.IPricingApiService.ApplyPromoCode(string apiKey, string bearerToken, BeldaRo.Data.Pricing.PromoCodeInput.PromoCodeInput promoCodeInput, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, promoCodeInput, languageid };
                return ((Task<BeldaRo.Data.Pricing.PromoCodeOutput.PromoCodeOutput>)requestBuilder.BuildRestResultFuncForMethod("ApplyPromoCode", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Pricing.PromoCodeInput.PromoCodeInput), typeof(Int32) })(Client, arguments));
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BeldaRoRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        class BeldaRoAbstractionsIRecipientsApiService : BeldaRo.Abstractions.IRecipientsApiService
        {
            readonly IRequestBuilder requestBuilder;

            
            public System.Net.Http.HttpClient Client { get; }
            public BeldaRoAbstractionsIRecipientsApiService(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            
                
                
            public Task<BeldaRo.Data.Recipients.RecipientsOutput.RecipientsOutput> GetRecipients(String apiKey, String bearerToken, Int32? PageSize, Int32? PageNumber, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PageSize, PageNumber, languageid };
                return ((Task<BeldaRo.Data.Recipients.RecipientsOutput.RecipientsOutput>)requestBuilder.BuildRestResultFuncForMethod("GetRecipients", new Type[] { typeof(String), typeof(String), typeof(Int32?), typeof(Int32?), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.RecipientsDetailOutput.RecipientsDetailOutput> GetRecipientDetail(String apiKey, String bearerToken, Int64 RecipientId, String PreparationId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, RecipientId, PreparationId, languageid };
                return ((Task<BeldaRo.Data.User.RecipientsDetailOutput.RecipientsDetailOutput>)requestBuilder.BuildRestResultFuncForMethod("GetRecipientDetail", new Type[] { typeof(String), typeof(String), typeof(Int64), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Recipients.RecipientUpdateOutput.RecipientUpdateOutput> UpdateRecipientNickName(String apiKey, String bearerToken, BeldaRo.Data.Recipients.RecipientUpdateInput.RecipientUpdateInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Recipients.RecipientUpdateOutput.RecipientUpdateOutput>)requestBuilder.BuildRestResultFuncForMethod("UpdateRecipientNickName", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Recipients.RecipientUpdateInput.RecipientUpdateInput), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Recipients.RecipientUpdateOutput.RecipientUpdateOutput> AddRecipient(String apiKey, String bearerToken, BeldaRo.Data.Recipients.RecipientAddInput.RecipientAddInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Recipients.RecipientUpdateOutput.RecipientUpdateOutput>)requestBuilder.BuildRestResultFuncForMethod("AddRecipient", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Recipients.RecipientAddInput.RecipientAddInput), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Recipients.RecipientUpdateOutput.RecipientUpdateOutput> UpdateRecipientName(String apiKey, String bearerToken, Int64 id, BeldaRo.Data.Recipients.RecipientUpdateInput.RecipientUpdateInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, id, request, languageid };
                return ((Task<BeldaRo.Data.Recipients.RecipientUpdateOutput.RecipientUpdateOutput>)requestBuilder.BuildRestResultFuncForMethod("UpdateRecipientName", new Type[] { typeof(String), typeof(String), typeof(Int64), typeof(BeldaRo.Data.Recipients.RecipientUpdateInput.RecipientUpdateInput), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Recipients.RecipientDeleteOutput.RecipientDeleteOutput> DeleteRecipient(String apiKey, String bearerToken, BeldaRo.Data.Recipients.RecipientDeleteInput.RecipientDeleteInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Recipients.RecipientDeleteOutput.RecipientDeleteOutput>)requestBuilder.BuildRestResultFuncForMethod("DeleteRecipient", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Recipients.RecipientDeleteInput.RecipientDeleteInput), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Recipients.NotifyOutput.NotifyOutput> GetNotify(String apiKey, String bearerToken, String PinNumber, Int32? RecipientLanguageId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PinNumber, RecipientLanguageId, languageid };
                return ((Task<BeldaRo.Data.Recipients.NotifyOutput.NotifyOutput>)requestBuilder.BuildRestResultFuncForMethod("GetNotify", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32?), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<BeldaRo.Data.Recipients.SavedBankAccountsOutput.SavedBankAccountsOutput>> GetSavedBankAccounts(String apiKey, String bearerToken, Int32 RecipientId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, RecipientId, languageid };
                return ((Task<List<BeldaRo.Data.Recipients.SavedBankAccountsOutput.SavedBankAccountsOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetSavedBankAccounts", new Type[] { typeof(String), typeof(String), typeof(Int32), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Recipients.NewBankAccountOutput.NewBankAccountOutput> PostNewBankAccount(String apiKey, String bearerToken, BeldaRo.Data.Recipients.NewBankAccountInput.NewBankAccountInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Recipients.NewBankAccountOutput.NewBankAccountOutput>)requestBuilder.BuildRestResultFuncForMethod("PostNewBankAccount", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Recipients.NewBankAccountInput.NewBankAccountInput), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput.ValidateAdditionalRecipientInfoOutput> GetValidateAdditionalRecipientInfo(String apiKey, String bearerToken, String PayerCode, Int32 TransactionTypeId, Int32 RecipientId, String PreparationId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PayerCode, TransactionTypeId, RecipientId, PreparationId, languageid };
                return ((Task<BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput.ValidateAdditionalRecipientInfoOutput>)requestBuilder.BuildRestResultFuncForMethod("GetValidateAdditionalRecipientInfo", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32), typeof(Int32), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Recipients.RecipientIdTypeNumberOutput.RecipientIdTypeNumberOutput> PatchRecipientIdTypeNumber(String apiKey, String bearerToken, BeldaRo.Data.Recipients.RecipientIdTypeNumberInput.RecipientIdTypeNumberInput recipientIdTypeNumber, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, recipientIdTypeNumber, languageid };
                return ((Task<BeldaRo.Data.Recipients.RecipientIdTypeNumberOutput.RecipientIdTypeNumberOutput>)requestBuilder.BuildRestResultFuncForMethod("PatchRecipientIdTypeNumber", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Recipients.RecipientIdTypeNumberInput.RecipientIdTypeNumberInput), typeof(Int32) })(Client, arguments));
            }
            Task<BeldaRo.Data.Recipients.RecipientsOutput.RecipientsOutput> global::BeldaRo.Abstractions.IRecipientsApiService.GetRecipients(string apiKey, string bearerToken, Int32? PageSize, Int32? PageNumber, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PageSize, PageNumber, languageid };
                return ((Task<BeldaRo.Data.Recipients.RecipientsOutput.RecipientsOutput>)requestBuilder.BuildRestResultFuncForMethod("GetRecipients", new Type[] { typeof(String), typeof(String), typeof(Int32?), typeof(Int32?), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.RecipientsDetailOutput.RecipientsDetailOutput> global::BeldaRo.Abstractions.IRecipientsApiService.GetRecipientDetail(string apiKey, string bearerToken, Int64 RecipientId, string PreparationId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, RecipientId, PreparationId, languageid };
                return ((Task<BeldaRo.Data.User.RecipientsDetailOutput.RecipientsDetailOutput>)requestBuilder.BuildRestResultFuncForMethod("GetRecipientDetail", new Type[] { typeof(String), typeof(String), typeof(Int64), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Recipients.RecipientUpdateOutput.RecipientUpdateOutput> global::BeldaRo.Abstractions.IRecipientsApiService.UpdateRecipientNickName(string apiKey, string bearerToken, BeldaRo.Data.Recipients.RecipientUpdateInput.RecipientUpdateInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Recipients.RecipientUpdateOutput.RecipientUpdateOutput>)requestBuilder.BuildRestResultFuncForMethod("UpdateRecipientNickName", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Recipients.RecipientUpdateInput.RecipientUpdateInput), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Recipients.RecipientUpdateOutput.RecipientUpdateOutput> global::BeldaRo.Abstractions.IRecipientsApiService.AddRecipient(string apiKey, string bearerToken, BeldaRo.Data.Recipients.RecipientAddInput.RecipientAddInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Recipients.RecipientUpdateOutput.RecipientUpdateOutput>)requestBuilder.BuildRestResultFuncForMethod("AddRecipient", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Recipients.RecipientAddInput.RecipientAddInput), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Recipients.RecipientUpdateOutput.RecipientUpdateOutput> global::BeldaRo.Abstractions.IRecipientsApiService.UpdateRecipientName(string apiKey, string bearerToken, Int64 id, BeldaRo.Data.Recipients.RecipientUpdateInput.RecipientUpdateInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, id, request, languageid };
                return ((Task<BeldaRo.Data.Recipients.RecipientUpdateOutput.RecipientUpdateOutput>)requestBuilder.BuildRestResultFuncForMethod("UpdateRecipientName", new Type[] { typeof(String), typeof(String), typeof(Int64), typeof(BeldaRo.Data.Recipients.RecipientUpdateInput.RecipientUpdateInput), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Recipients.RecipientDeleteOutput.RecipientDeleteOutput> global::BeldaRo.Abstractions.IRecipientsApiService.DeleteRecipient(string apiKey, string bearerToken, BeldaRo.Data.Recipients.RecipientDeleteInput.RecipientDeleteInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Recipients.RecipientDeleteOutput.RecipientDeleteOutput>)requestBuilder.BuildRestResultFuncForMethod("DeleteRecipient", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Recipients.RecipientDeleteInput.RecipientDeleteInput), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Recipients.NotifyOutput.NotifyOutput> global::BeldaRo.Abstractions.IRecipientsApiService.GetNotify(string apiKey, string bearerToken, string PinNumber, Int32? RecipientLanguageId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PinNumber, RecipientLanguageId, languageid };
                return ((Task<BeldaRo.Data.Recipients.NotifyOutput.NotifyOutput>)requestBuilder.BuildRestResultFuncForMethod("GetNotify", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32?), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.Recipients.SavedBankAccountsOutput.SavedBankAccountsOutput>> global::BeldaRo.Abstractions.IRecipientsApiService.GetSavedBankAccounts(string apiKey, string bearerToken, Int32 RecipientId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, RecipientId, languageid };
                return ((Task<List<BeldaRo.Data.Recipients.SavedBankAccountsOutput.SavedBankAccountsOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetSavedBankAccounts", new Type[] { typeof(String), typeof(String), typeof(Int32), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Recipients.NewBankAccountOutput.NewBankAccountOutput> global::BeldaRo.Abstractions.IRecipientsApiService.PostNewBankAccount(string apiKey, string bearerToken, BeldaRo.Data.Recipients.NewBankAccountInput.NewBankAccountInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Recipients.NewBankAccountOutput.NewBankAccountOutput>)requestBuilder.BuildRestResultFuncForMethod("PostNewBankAccount", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Recipients.NewBankAccountInput.NewBankAccountInput), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput.ValidateAdditionalRecipientInfoOutput> global::BeldaRo.Abstractions.IRecipientsApiService.GetValidateAdditionalRecipientInfo(string apiKey, string bearerToken, string PayerCode, Int32 TransactionTypeId, Int32 RecipientId, string PreparationId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PayerCode, TransactionTypeId, RecipientId, PreparationId, languageid };
                return ((Task<BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput.ValidateAdditionalRecipientInfoOutput>)requestBuilder.BuildRestResultFuncForMethod("GetValidateAdditionalRecipientInfo", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32), typeof(Int32), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Recipients.RecipientIdTypeNumberOutput.RecipientIdTypeNumberOutput> global::BeldaRo.Abstractions.IRecipientsApiService.PatchRecipientIdTypeNumber(string apiKey, string bearerToken, BeldaRo.Data.Recipients.RecipientIdTypeNumberInput.RecipientIdTypeNumberInput recipientIdTypeNumber, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, recipientIdTypeNumber, languageid };
                return ((Task<BeldaRo.Data.Recipients.RecipientIdTypeNumberOutput.RecipientIdTypeNumberOutput>)requestBuilder.BuildRestResultFuncForMethod("PatchRecipientIdTypeNumber", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Recipients.RecipientIdTypeNumberInput.RecipientIdTypeNumberInput), typeof(Int32) })(Client, arguments));
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BeldaRoRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        class BeldaRoAbstractionsISendersApiService : BeldaRo.Abstractions.ISendersApiService
        {
            readonly IRequestBuilder requestBuilder;

            
            public System.Net.Http.HttpClient Client { get; }
            public BeldaRoAbstractionsISendersApiService(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            
                
                
            public Task<BeldaRo.Data.Senders.TransactionsOutput.TransactionsOutput> GetTransfers(String apiKey, String bearerToken, String From, String To, Int32? RecipientId, Int32? PageSize, Int32? PageIndex, String OrderBy, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, From, To, RecipientId, PageSize, PageIndex, OrderBy, languageid };
                return ((Task<BeldaRo.Data.Senders.TransactionsOutput.TransactionsOutput>)requestBuilder.BuildRestResultFuncForMethod("GetTransfers", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(Int32?), typeof(Int32?), typeof(Int32?), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Senders.TransactionDetailOutput.TransactionDetailOutput> GetTransferDetails(String apiKey, String bearerToken, String PinNumber, Boolean? LastTransaction, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PinNumber, LastTransaction, languageid };
                return ((Task<BeldaRo.Data.Senders.TransactionDetailOutput.TransactionDetailOutput>)requestBuilder.BuildRestResultFuncForMethod("GetTransferDetails", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Boolean?), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Senders.ProfileOutput.ProfileOutput> GetProfile(String apiKey, String bearerToken, String DeviceId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, DeviceId, languageid };
                return ((Task<BeldaRo.Data.Senders.ProfileOutput.ProfileOutput>)requestBuilder.BuildRestResultFuncForMethod("GetProfile", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Senders.SaveProfileOutput.SaveProfileOutput> SetProfile(String apiKey, String bearerToken, BeldaRo.Data.Senders.SaveProfileInput.SaveProfileInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Senders.SaveProfileOutput.SaveProfileOutput>)requestBuilder.BuildRestResultFuncForMethod("SetProfile", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Senders.SaveProfileInput.SaveProfileInput), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<BeldaRo.Data.Senders.PaymentOption.PaymentOption>> GetPaymentMethods(String apiKey, String bearerToken, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, languageid };
                return ((Task<List<BeldaRo.Data.Senders.PaymentOption.PaymentOption>>)requestBuilder.BuildRestResultFuncForMethod("GetPaymentMethods", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<Boolean> DeletePaymentMethod(String apiKey, String bearerToken, Int32 UserPaymentMethodInfoId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, UserPaymentMethodInfoId, languageid };
                return ((Task<Boolean>)requestBuilder.BuildRestResultFuncForMethod("DeletePaymentMethod", new Type[] { typeof(String), typeof(String), typeof(Int32), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput>> GetIncomeTypes(String apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<List<BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetIncomeTypes", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Senders.IdTypesOutput.IdTypesOutput> GetIdTypes(String apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<BeldaRo.Data.Senders.IdTypesOutput.IdTypesOutput>)requestBuilder.BuildRestResultFuncForMethod("GetIdTypes", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<String> PostSecureImage(StreamPart stream, String apiKey, String bearerToken, Int32 languageid)
            {
                var arguments = new object[] { stream, apiKey, bearerToken, languageid };
                return ((Task<String>)requestBuilder.BuildRestResultFuncForMethod("PostSecureImage", new Type[] { typeof(StreamPart), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Senders.AdditionalInfoOutput.AdditionalInfoOutput> PostSumbitDocuments(BeldaRo.Data.Senders.AdditionalInfoInput.AdditionalInfoInput additionalInfoInput, String apiKey, String bearerToken, Int32 languageid)
            {
                var arguments = new object[] { additionalInfoInput, apiKey, bearerToken, languageid };
                return ((Task<BeldaRo.Data.Senders.AdditionalInfoOutput.AdditionalInfoOutput>)requestBuilder.BuildRestResultFuncForMethod("PostSumbitDocuments", new Type[] { typeof(BeldaRo.Data.Senders.AdditionalInfoInput.AdditionalInfoInput), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<BeldaRo.Data.Senders.TransferPurpose>> GetTransfersPurpose(String apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<List<BeldaRo.Data.Senders.TransferPurpose>>)requestBuilder.BuildRestResultFuncForMethod("GetTransfersPurpose", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<BeldaRo.Data.Senders.SourceFound>> GetSourceFounds(String apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<List<BeldaRo.Data.Senders.SourceFound>>)requestBuilder.BuildRestResultFuncForMethod("GetSourceFounds", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<BeldaRo.Data.Senders.Relation>> GetRelations(String apiKey, String bearerToken, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, languageid };
                return ((Task<List<BeldaRo.Data.Senders.Relation>>)requestBuilder.BuildRestResultFuncForMethod("GetRelations", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<BeldaRo.Data.Senders.Occupation>> GetOccupations(String apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<List<BeldaRo.Data.Senders.Occupation>>)requestBuilder.BuildRestResultFuncForMethod("GetOccupations", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Senders.NewPaymentMethodsOutput.NewPaymentMethodsOutput> GetNewPaymentMethods(String apiKey, String bearerToken, String PreparationId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PreparationId, languageid };
                return ((Task<BeldaRo.Data.Senders.NewPaymentMethodsOutput.NewPaymentMethodsOutput>)requestBuilder.BuildRestResultFuncForMethod("GetNewPaymentMethods", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<SaveMethodOutput> SavePaymentMethod(SaveMethodInput input, String apiKey, String bearerToken, Int32 languageid)
            {
                var arguments = new object[] { input, apiKey, bearerToken, languageid };
                return ((Task<SaveMethodOutput>)requestBuilder.BuildRestResultFuncForMethod("SavePaymentMethod", new Type[] { typeof(BeldaRo.Models.SaveMethodInput), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Senders.GetSenderReceiverLastWireResponse> GetSenderReceiverLastWire(object input, String apiKey, String bearerToken, Int32 languageid)
            {
                var arguments = new object[] { input, apiKey, bearerToken, languageid };
                return ((Task<BeldaRo.Data.Senders.GetSenderReceiverLastWireResponse>)requestBuilder.BuildRestResultFuncForMethod("GetSenderReceiverLastWire", new Type[] { typeof(object), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }
            Task<BeldaRo.Data.Senders.TransactionsOutput.TransactionsOutput> global::BeldaRo.Abstractions.ISendersApiService.GetTransfers(string apiKey, string bearerToken, string From, string To, Int32? RecipientId, Int32? PageSize, Int32? PageIndex, string OrderBy, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, From, To, RecipientId, PageSize, PageIndex, OrderBy, languageid };
                return ((Task<BeldaRo.Data.Senders.TransactionsOutput.TransactionsOutput>)requestBuilder.BuildRestResultFuncForMethod("GetTransfers", new Type[] { typeof(String), typeof(String), typeof(String), typeof(String), typeof(Int32?), typeof(Int32?), typeof(Int32?), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Senders.TransactionDetailOutput.TransactionDetailOutput> global::BeldaRo.Abstractions.ISendersApiService.GetTransferDetails(string apiKey, string bearerToken, string PinNumber, Boolean? LastTransaction, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PinNumber, LastTransaction, languageid };
                return ((Task<BeldaRo.Data.Senders.TransactionDetailOutput.TransactionDetailOutput>)requestBuilder.BuildRestResultFuncForMethod("GetTransferDetails", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Boolean?), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Senders.ProfileOutput.ProfileOutput> global::BeldaRo.Abstractions.ISendersApiService.GetProfile(string apiKey, string bearerToken, string DeviceId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, DeviceId, languageid };
                return ((Task<BeldaRo.Data.Senders.ProfileOutput.ProfileOutput>)requestBuilder.BuildRestResultFuncForMethod("GetProfile", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Senders.SaveProfileOutput.SaveProfileOutput> global::BeldaRo.Abstractions.ISendersApiService.SetProfile(string apiKey, string bearerToken, BeldaRo.Data.Senders.SaveProfileInput.SaveProfileInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Senders.SaveProfileOutput.SaveProfileOutput>)requestBuilder.BuildRestResultFuncForMethod("SetProfile", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Senders.SaveProfileInput.SaveProfileInput), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.Senders.PaymentOption.PaymentOption>> global::BeldaRo.Abstractions.ISendersApiService.GetPaymentMethods(string apiKey, string bearerToken, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, languageid };
                return ((Task<List<BeldaRo.Data.Senders.PaymentOption.PaymentOption>>)requestBuilder.BuildRestResultFuncForMethod("GetPaymentMethods", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<Boolean> global::BeldaRo.Abstractions.ISendersApiService.DeletePaymentMethod(string apiKey, string bearerToken, Int32 UserPaymentMethodInfoId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, UserPaymentMethodInfoId, languageid };
                return ((Task<Boolean>)requestBuilder.BuildRestResultFuncForMethod("DeletePaymentMethod", new Type[] { typeof(String), typeof(String), typeof(Int32), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput>> global::BeldaRo.Abstractions.ISendersApiService.GetIncomeTypes(string apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<List<BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetIncomeTypes", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Senders.IdTypesOutput.IdTypesOutput> global::BeldaRo.Abstractions.ISendersApiService.GetIdTypes(string apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<BeldaRo.Data.Senders.IdTypesOutput.IdTypesOutput>)requestBuilder.BuildRestResultFuncForMethod("GetIdTypes", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<string> global::BeldaRo.Abstractions.ISendersApiService.PostSecureImage(StreamPart stream, string apiKey, string bearerToken, Int32 languageid)
            {
                var arguments = new object[] { stream, apiKey, bearerToken, languageid };
                return ((Task<String>)requestBuilder.BuildRestResultFuncForMethod("PostSecureImage", new Type[] { typeof(StreamPart), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Senders.AdditionalInfoOutput.AdditionalInfoOutput> global::BeldaRo.Abstractions.ISendersApiService.PostSumbitDocuments(BeldaRo.Data.Senders.AdditionalInfoInput.AdditionalInfoInput additionalInfoInput, string apiKey, string bearerToken, Int32 languageid)
            {
                var arguments = new object[] { additionalInfoInput, apiKey, bearerToken, languageid };
                return ((Task<BeldaRo.Data.Senders.AdditionalInfoOutput.AdditionalInfoOutput>)requestBuilder.BuildRestResultFuncForMethod("PostSumbitDocuments", new Type[] { typeof(BeldaRo.Data.Senders.AdditionalInfoInput.AdditionalInfoInput), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.Senders.TransferPurpose>> global::BeldaRo.Abstractions.ISendersApiService.GetTransfersPurpose(string apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<List<BeldaRo.Data.Senders.TransferPurpose>>)requestBuilder.BuildRestResultFuncForMethod("GetTransfersPurpose", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.Senders.SourceFound>> global::BeldaRo.Abstractions.ISendersApiService.GetSourceFounds(string apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<List<BeldaRo.Data.Senders.SourceFound>>)requestBuilder.BuildRestResultFuncForMethod("GetSourceFounds", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.Senders.Relation>> global::BeldaRo.Abstractions.ISendersApiService.GetRelations(string apiKey, string bearerToken, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, languageid };
                return ((Task<List<BeldaRo.Data.Senders.Relation>>)requestBuilder.BuildRestResultFuncForMethod("GetRelations", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.Senders.Occupation>> global::BeldaRo.Abstractions.ISendersApiService.GetOccupations(string apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<List<BeldaRo.Data.Senders.Occupation>>)requestBuilder.BuildRestResultFuncForMethod("GetOccupations", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Senders.NewPaymentMethodsOutput.NewPaymentMethodsOutput> global::BeldaRo.Abstractions.ISendersApiService.GetNewPaymentMethods(string apiKey, string bearerToken, string PreparationId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PreparationId, languageid };
                return ((Task<BeldaRo.Data.Senders.NewPaymentMethodsOutput.NewPaymentMethodsOutput>)requestBuilder.BuildRestResultFuncForMethod("GetNewPaymentMethods", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Models.SaveMethodOutput> global::BeldaRo.Abstractions.ISendersApiService.SavePaymentMethod(BeldaRo.Models.SaveMethodInput input, string apiKey, string bearerToken, Int32 languageid)
            {
                var arguments = new object[] { input, apiKey, bearerToken, languageid };
                return ((Task<SaveMethodOutput>)requestBuilder.BuildRestResultFuncForMethod("SavePaymentMethod", new Type[] { typeof(BeldaRo.Models.SaveMethodInput), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Senders.GetSenderReceiverLastWireResponse> global::BeldaRo.Abstractions.ISendersApiService.GetSenderReceiverLastWire(object input, string apiKey, string bearerToken, Int32 languageid)
            {
                var arguments = new object[] { input, apiKey, bearerToken, languageid };
                return ((Task<BeldaRo.Data.Senders.GetSenderReceiverLastWireResponse>)requestBuilder.BuildRestResultFuncForMethod("GetSenderReceiverLastWire", new Type[] { typeof(object), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BeldaRoRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        class BeldaRoAbstractionsIUserApiService : BeldaRo.Abstractions.IUserApiService
        {
            readonly IRequestBuilder requestBuilder;

            
            public System.Net.Http.HttpClient Client { get; }
            public BeldaRoAbstractionsIUserApiService(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            
                
                
            public Task<BeldaRo.Data.User.PasswordRequirementsOutput.PasswordRequirementsOutput> GetPasswordRequirements(String apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<BeldaRo.Data.User.PasswordRequirementsOutput.PasswordRequirementsOutput>)requestBuilder.BuildRestResultFuncForMethod("GetPasswordRequirements", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<List<BeldaRo.Data.User.PhoneRequirementsOutput.PhoneRequirementsOutput>> GetPhoneRequirements(String apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<List<BeldaRo.Data.User.PhoneRequirementsOutput.PhoneRequirementsOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetPhoneRequirements", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.ValidateEmailOutput.ValidateEmailOutput> GetValidateEmail(String Email, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { Email, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.ValidateEmailOutput.ValidateEmailOutput>)requestBuilder.BuildRestResultFuncForMethod("GetValidateEmail", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.ValidateRegistrationOutput.ValidateRegistrationOutput> PostValidateRegistration(BeldaRo.Data.User.ValidateRegistrationInput.ValidateRegistrationInput validateRegistrationInput, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { validateRegistrationInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.ValidateRegistrationOutput.ValidateRegistrationOutput>)requestBuilder.BuildRestResultFuncForMethod("PostValidateRegistration", new Type[] { typeof(BeldaRo.Data.User.ValidateRegistrationInput.ValidateRegistrationInput), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.InitRegistrationOutput.InitRegistrationOutput> PostInitRegistration(BeldaRo.Data.User.InitRegistrationInput.InitRegistrationInput initRegistrationInput, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { initRegistrationInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.InitRegistrationOutput.InitRegistrationOutput>)requestBuilder.BuildRestResultFuncForMethod("PostInitRegistration", new Type[] { typeof(BeldaRo.Data.User.InitRegistrationInput.InitRegistrationInput), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.VerifyCodeOutput.VerifyCodeOutput> PostCompleteRegistration(BeldaRo.Data.User.VerifyCodeInput.VerifyCodeInput verifyCodeInput, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { verifyCodeInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.VerifyCodeOutput.VerifyCodeOutput>)requestBuilder.BuildRestResultFuncForMethod("PostCompleteRegistration", new Type[] { typeof(BeldaRo.Data.User.VerifyCodeInput.VerifyCodeInput), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.LoginOutput.LoginOutput> PostLogin(BeldaRo.Data.User.LoginInput.LoginInput loginInput, String apiKey, Int32 languageid, CancellationToken cancellationToken)
            {
                var arguments = new object[] { loginInput, apiKey, languageid, cancellationToken };
                return ((Task<BeldaRo.Data.User.LoginOutput.LoginOutput>)requestBuilder.BuildRestResultFuncForMethod("PostLogin", new Type[] { typeof(BeldaRo.Data.User.LoginInput.LoginInput), typeof(String), typeof(Int32), typeof(CancellationToken) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.ReVerifyCodeOutput.ReVerifyCodeOutput> PostValidateTwoFactor(BeldaRo.Data.User.VerifyCodeInput.VerifyCodeInput verifyCodeInput, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { verifyCodeInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.ReVerifyCodeOutput.ReVerifyCodeOutput>)requestBuilder.BuildRestResultFuncForMethod("PostValidateTwoFactor", new Type[] { typeof(BeldaRo.Data.User.VerifyCodeInput.VerifyCodeInput), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.StartResetPasswordOutput.StartResetPasswordOutput> PostStartResetPassword(BeldaRo.Data.User.StartResetPasswordInput.StartResetPasswordInput startResetPasswordInput, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { startResetPasswordInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.StartResetPasswordOutput.StartResetPasswordOutput>)requestBuilder.BuildRestResultFuncForMethod("PostStartResetPassword", new Type[] { typeof(BeldaRo.Data.User.StartResetPasswordInput.StartResetPasswordInput), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.ValidateResetPasswordOutput.ValidateResetPasswordOutput> PostValidateResetPassword(BeldaRo.Data.User.ValidateResetPasswordInput.ValidateResetPasswordInput validateResetPasswordInput, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { validateResetPasswordInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.ValidateResetPasswordOutput.ValidateResetPasswordOutput>)requestBuilder.BuildRestResultFuncForMethod("PostValidateResetPassword", new Type[] { typeof(BeldaRo.Data.User.ValidateResetPasswordInput.ValidateResetPasswordInput), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.CompleteResetPasswordOutput.CompleteResetPasswordOutput> PostCompleteResetPassword(BeldaRo.Data.User.CompleteResetPasswordInput.CompleteResetPasswordInput completeResetPasswordInput, String apiKey, Int32 languageid)
            {
                var arguments = new object[] { completeResetPasswordInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.CompleteResetPasswordOutput.CompleteResetPasswordOutput>)requestBuilder.BuildRestResultFuncForMethod("PostCompleteResetPassword", new Type[] { typeof(BeldaRo.Data.User.CompleteResetPasswordInput.CompleteResetPasswordInput), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.ResendVerifyCodeEditPhoneOutput.ResendVerifyCodeEditPhoneOutput> PostSendVerificationCode(object completeResetPasswordInput, String apiKey, String bearerToken, Int32 languageid)
            {
                var arguments = new object[] { completeResetPasswordInput, apiKey, bearerToken, languageid };
                return ((Task<BeldaRo.Data.User.ResendVerifyCodeEditPhoneOutput.ResendVerifyCodeEditPhoneOutput>)requestBuilder.BuildRestResultFuncForMethod("PostSendVerificationCode", new Type[] { typeof(object), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.ResendVerifyCodeOutput.ResendVerifyCodeOutput> PostReSendVerificationCode(object completeResetPasswordInput, String apiKey, String bearerToken, Int32 languageid)
            {
                var arguments = new object[] { completeResetPasswordInput, apiKey, bearerToken, languageid };
                return ((Task<BeldaRo.Data.User.ResendVerifyCodeOutput.ResendVerifyCodeOutput>)requestBuilder.BuildRestResultFuncForMethod("PostReSendVerificationCode", new Type[] { typeof(object), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.AllowNotificationOutput.AllowNotificationOutput> PatchAllowNotification(BeldaRo.Data.User.AllowNotificationInput.AllowNotificationInput validateRegistrationInput, String apiKey, String bearerToken, Int32 languageid)
            {
                var arguments = new object[] { validateRegistrationInput, apiKey, bearerToken, languageid };
                return ((Task<BeldaRo.Data.User.AllowNotificationOutput.AllowNotificationOutput>)requestBuilder.BuildRestResultFuncForMethod("PatchAllowNotification", new Type[] { typeof(BeldaRo.Data.User.AllowNotificationInput.AllowNotificationInput), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.User.DeleteUserResponse.DeleteUserResponse> DeleteUser(String apiKey, String bearerToken)
            {
                var arguments = new object[] { apiKey, bearerToken };
                return ((Task<BeldaRo.Data.User.DeleteUserResponse.DeleteUserResponse>)requestBuilder.BuildRestResultFuncForMethod("DeleteUser", new Type[] { typeof(String), typeof(String) })(Client, arguments));
            }
            Task<BeldaRo.Data.User.PasswordRequirementsOutput.PasswordRequirementsOutput> global::BeldaRo.Abstractions.IUserApiService.GetPasswordRequirements(string apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<BeldaRo.Data.User.PasswordRequirementsOutput.PasswordRequirementsOutput>)requestBuilder.BuildRestResultFuncForMethod("GetPasswordRequirements", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<System.Collections.Generic.List<BeldaRo.Data.User.PhoneRequirementsOutput.PhoneRequirementsOutput>> global::BeldaRo.Abstractions.IUserApiService.GetPhoneRequirements(string apiKey, Int32 languageid)
            {
                var arguments = new object[] { apiKey, languageid };
                return ((Task<List<BeldaRo.Data.User.PhoneRequirementsOutput.PhoneRequirementsOutput>>)requestBuilder.BuildRestResultFuncForMethod("GetPhoneRequirements", new Type[] { typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.ValidateEmailOutput.ValidateEmailOutput> global::BeldaRo.Abstractions.IUserApiService.GetValidateEmail(string Email, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { Email, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.ValidateEmailOutput.ValidateEmailOutput>)requestBuilder.BuildRestResultFuncForMethod("GetValidateEmail", new Type[] { typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.ValidateRegistrationOutput.ValidateRegistrationOutput> global::BeldaRo.Abstractions.IUserApiService.PostValidateRegistration(BeldaRo.Data.User.ValidateRegistrationInput.ValidateRegistrationInput validateRegistrationInput, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { validateRegistrationInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.ValidateRegistrationOutput.ValidateRegistrationOutput>)requestBuilder.BuildRestResultFuncForMethod("PostValidateRegistration", new Type[] { typeof(BeldaRo.Data.User.ValidateRegistrationInput.ValidateRegistrationInput), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.InitRegistrationOutput.InitRegistrationOutput> global::BeldaRo.Abstractions.IUserApiService.PostInitRegistration(BeldaRo.Data.User.InitRegistrationInput.InitRegistrationInput initRegistrationInput, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { initRegistrationInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.InitRegistrationOutput.InitRegistrationOutput>)requestBuilder.BuildRestResultFuncForMethod("PostInitRegistration", new Type[] { typeof(BeldaRo.Data.User.InitRegistrationInput.InitRegistrationInput), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.VerifyCodeOutput.VerifyCodeOutput> global::BeldaRo.Abstractions.IUserApiService.PostCompleteRegistration(BeldaRo.Data.User.VerifyCodeInput.VerifyCodeInput verifyCodeInput, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { verifyCodeInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.VerifyCodeOutput.VerifyCodeOutput>)requestBuilder.BuildRestResultFuncForMethod("PostCompleteRegistration", new Type[] { typeof(BeldaRo.Data.User.VerifyCodeInput.VerifyCodeInput), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.LoginOutput.LoginOutput> global::BeldaRo.Abstractions.IUserApiService.PostLogin(BeldaRo.Data.User.LoginInput.LoginInput loginInput, string apiKey, Int32 languageid, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { loginInput, apiKey, languageid, cancellationToken };
                return ((Task<BeldaRo.Data.User.LoginOutput.LoginOutput>)requestBuilder.BuildRestResultFuncForMethod("PostLogin", new Type[] { typeof(BeldaRo.Data.User.LoginInput.LoginInput), typeof(String), typeof(Int32), typeof(CancellationToken) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.ReVerifyCodeOutput.ReVerifyCodeOutput> global::BeldaRo.Abstractions.IUserApiService.PostValidateTwoFactor(BeldaRo.Data.User.VerifyCodeInput.VerifyCodeInput verifyCodeInput, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { verifyCodeInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.ReVerifyCodeOutput.ReVerifyCodeOutput>)requestBuilder.BuildRestResultFuncForMethod("PostValidateTwoFactor", new Type[] { typeof(BeldaRo.Data.User.VerifyCodeInput.VerifyCodeInput), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.StartResetPasswordOutput.StartResetPasswordOutput> global::BeldaRo.Abstractions.IUserApiService.PostStartResetPassword(BeldaRo.Data.User.StartResetPasswordInput.StartResetPasswordInput startResetPasswordInput, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { startResetPasswordInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.StartResetPasswordOutput.StartResetPasswordOutput>)requestBuilder.BuildRestResultFuncForMethod("PostStartResetPassword", new Type[] { typeof(BeldaRo.Data.User.StartResetPasswordInput.StartResetPasswordInput), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.ValidateResetPasswordOutput.ValidateResetPasswordOutput> global::BeldaRo.Abstractions.IUserApiService.PostValidateResetPassword(BeldaRo.Data.User.ValidateResetPasswordInput.ValidateResetPasswordInput validateResetPasswordInput, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { validateResetPasswordInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.ValidateResetPasswordOutput.ValidateResetPasswordOutput>)requestBuilder.BuildRestResultFuncForMethod("PostValidateResetPassword", new Type[] { typeof(BeldaRo.Data.User.ValidateResetPasswordInput.ValidateResetPasswordInput), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.CompleteResetPasswordOutput.CompleteResetPasswordOutput> global::BeldaRo.Abstractions.IUserApiService.PostCompleteResetPassword(BeldaRo.Data.User.CompleteResetPasswordInput.CompleteResetPasswordInput completeResetPasswordInput, string apiKey, Int32 languageid)
            {
                var arguments = new object[] { completeResetPasswordInput, apiKey, languageid };
                return ((Task<BeldaRo.Data.User.CompleteResetPasswordOutput.CompleteResetPasswordOutput>)requestBuilder.BuildRestResultFuncForMethod("PostCompleteResetPassword", new Type[] { typeof(BeldaRo.Data.User.CompleteResetPasswordInput.CompleteResetPasswordInput), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.ResendVerifyCodeEditPhoneOutput.ResendVerifyCodeEditPhoneOutput> global::BeldaRo.Abstractions.IUserApiService.PostSendVerificationCode(object completeResetPasswordInput, string apiKey, string bearerToken, Int32 languageid)
            {
                var arguments = new object[] { completeResetPasswordInput, apiKey, bearerToken, languageid };
                return ((Task<BeldaRo.Data.User.ResendVerifyCodeEditPhoneOutput.ResendVerifyCodeEditPhoneOutput>)requestBuilder.BuildRestResultFuncForMethod("PostSendVerificationCode", new Type[] { typeof(object), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.ResendVerifyCodeOutput.ResendVerifyCodeOutput> global::BeldaRo.Abstractions.IUserApiService.PostReSendVerificationCode(object completeResetPasswordInput, string apiKey, string bearerToken, Int32 languageid)
            {
                var arguments = new object[] { completeResetPasswordInput, apiKey, bearerToken, languageid };
                return ((Task<BeldaRo.Data.User.ResendVerifyCodeOutput.ResendVerifyCodeOutput>)requestBuilder.BuildRestResultFuncForMethod("PostReSendVerificationCode", new Type[] { typeof(object), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.AllowNotificationOutput.AllowNotificationOutput> global::BeldaRo.Abstractions.IUserApiService.PatchAllowNotification(BeldaRo.Data.User.AllowNotificationInput.AllowNotificationInput validateRegistrationInput, string apiKey, string bearerToken, Int32 languageid)
            {
                var arguments = new object[] { validateRegistrationInput, apiKey, bearerToken, languageid };
                return ((Task<BeldaRo.Data.User.AllowNotificationOutput.AllowNotificationOutput>)requestBuilder.BuildRestResultFuncForMethod("PatchAllowNotification", new Type[] { typeof(BeldaRo.Data.User.AllowNotificationInput.AllowNotificationInput), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.User.DeleteUserResponse.DeleteUserResponse> global::BeldaRo.Abstractions.IUserApiService.DeleteUser(string apiKey, string bearerToken)
            {
                var arguments = new object[] { apiKey, bearerToken };
                return ((Task<BeldaRo.Data.User.DeleteUserResponse.DeleteUserResponse>)requestBuilder.BuildRestResultFuncForMethod("DeleteUser", new Type[] { typeof(String), typeof(String) })(Client, arguments));
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BeldaRoRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        class BeldaRoAbstractionsIWireApiService : BeldaRo.Abstractions.IWireApiService
        {
            readonly IRequestBuilder requestBuilder;

            
            public System.Net.Http.HttpClient Client { get; }
            public BeldaRoAbstractionsIWireApiService(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            
                
                
            public Task<String> GetReceipt(String apiKey, String bearerToken, String Pin, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, Pin, languageid };
                return ((Task<String>)requestBuilder.BuildRestResultFuncForMethod("GetReceipt", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Wire.RecipientPatchOutput.RecipientPatchOutput> UpdateRecipient(String apiKey, String bearerToken, BeldaRo.Data.Wire.RecipientPatchInput.RecipientPatchInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Wire.RecipientPatchOutput.RecipientPatchOutput>)requestBuilder.BuildRestResultFuncForMethod("UpdateRecipient", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.RecipientPatchInput.RecipientPatchInput), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Wire.RecipientBankAccountPatchOutput.RecipientBankAccountPatchOutput> UpdateRecipientBankAccount(String apiKey, String bearerToken, BeldaRo.Data.Wire.RecipientBankAccountPatchInput.RecipientBankAccountPatchInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Wire.RecipientBankAccountPatchOutput.RecipientBankAccountPatchOutput>)requestBuilder.BuildRestResultFuncForMethod("UpdateRecipientBankAccount", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.RecipientBankAccountPatchInput.RecipientBankAccountPatchInput), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Wire.PayerPatchOutput.PayerPatchOutput> PatchPayer(String apiKey, String bearerToken, BeldaRo.Data.Wire.PayerPatchInput.PayerPatchInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Wire.PayerPatchOutput.PayerPatchOutput>)requestBuilder.BuildRestResultFuncForMethod("PatchPayer", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.PayerPatchInput.PayerPatchInput), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Wire.PaymentMethodOutput.PaymentMethodOutput> PatchPaymentMethod(String apiKey, String bearerToken, BeldaRo.Data.Wire.PaymentMethodInput.PaymentMethodInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Wire.PaymentMethodOutput.PaymentMethodOutput>)requestBuilder.BuildRestResultFuncForMethod("PatchPaymentMethod", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.PaymentMethodInput.PaymentMethodInput), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Wire.BranchOutput.BranchOutput> PatchBranch(String apiKey, String bearerToken, BeldaRo.Data.Wire.BranchInput.BranchInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Wire.BranchOutput.BranchOutput>)requestBuilder.BuildRestResultFuncForMethod("PatchBranch", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.BranchInput.BranchInput), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Wire.WireValidateOutput.WireValidateOutput> PostWireValidate(String apiKey, String bearerToken, BeldaRo.Data.Wire.WireValidateInput.WireValidateInput request, Int32 languageid, String ApiVersion)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid, ApiVersion };
                return ((Task<BeldaRo.Data.Wire.WireValidateOutput.WireValidateOutput>)requestBuilder.BuildRestResultFuncForMethod("PostWireValidate", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.WireValidateInput.WireValidateInput), typeof(Int32), typeof(String) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Wire.WireOutput.WireOutput> PostWire(String apiKey, String bearerToken, BeldaRo.Data.Wire.WireInput.WireInput request, Int32 languageid, CancellationToken cancellationToken)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid, cancellationToken };
                return ((Task<BeldaRo.Data.Wire.WireOutput.WireOutput>)requestBuilder.BuildRestResultFuncForMethod("PostWire", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.WireInput.WireInput), typeof(Int32), typeof(CancellationToken) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Wire.SummaryOutput.SummaryOutput> GetSummary(String apiKey, String bearerToken, String PreparationId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PreparationId, languageid };
                return ((Task<BeldaRo.Data.Wire.SummaryOutput.SummaryOutput>)requestBuilder.BuildRestResultFuncForMethod("GetSummary", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }

                
                
            public Task<BeldaRo.Data.Wire.PostPaymentOutput.PostPaymentOutput> PostPayment(String apiKey, String bearerToken, BeldaRo.Data.Wire.PostPaymentInput.PostPaymentInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Wire.PostPaymentOutput.PostPaymentOutput>)requestBuilder.BuildRestResultFuncForMethod("PostPayment", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.PostPaymentInput.PostPaymentInput), typeof(Int32) })(Client, arguments));
            }
            Task<string> global::BeldaRo.Abstractions.IWireApiService.GetReceipt(string apiKey, string bearerToken, string Pin, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, Pin, languageid };
                return ((Task<String>)requestBuilder.BuildRestResultFuncForMethod("GetReceipt", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Wire.RecipientPatchOutput.RecipientPatchOutput> global::BeldaRo.Abstractions.IWireApiService.UpdateRecipient(string apiKey, string bearerToken, BeldaRo.Data.Wire.RecipientPatchInput.RecipientPatchInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Wire.RecipientPatchOutput.RecipientPatchOutput>)requestBuilder.BuildRestResultFuncForMethod("UpdateRecipient", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.RecipientPatchInput.RecipientPatchInput), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Wire.RecipientBankAccountPatchOutput.RecipientBankAccountPatchOutput> global::BeldaRo.Abstractions.IWireApiService.UpdateRecipientBankAccount(string apiKey, string bearerToken, BeldaRo.Data.Wire.RecipientBankAccountPatchInput.RecipientBankAccountPatchInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Wire.RecipientBankAccountPatchOutput.RecipientBankAccountPatchOutput>)requestBuilder.BuildRestResultFuncForMethod("UpdateRecipientBankAccount", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.RecipientBankAccountPatchInput.RecipientBankAccountPatchInput), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Wire.PayerPatchOutput.PayerPatchOutput> global::BeldaRo.Abstractions.IWireApiService.PatchPayer(string apiKey, string bearerToken, BeldaRo.Data.Wire.PayerPatchInput.PayerPatchInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Wire.PayerPatchOutput.PayerPatchOutput>)requestBuilder.BuildRestResultFuncForMethod("PatchPayer", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.PayerPatchInput.PayerPatchInput), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Wire.PaymentMethodOutput.PaymentMethodOutput> global::BeldaRo.Abstractions.IWireApiService.PatchPaymentMethod(string apiKey, string bearerToken, BeldaRo.Data.Wire.PaymentMethodInput.PaymentMethodInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Wire.PaymentMethodOutput.PaymentMethodOutput>)requestBuilder.BuildRestResultFuncForMethod("PatchPaymentMethod", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.PaymentMethodInput.PaymentMethodInput), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Wire.BranchOutput.BranchOutput> global::BeldaRo.Abstractions.IWireApiService.PatchBranch(string apiKey, string bearerToken, BeldaRo.Data.Wire.BranchInput.BranchInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Wire.BranchOutput.BranchOutput>)requestBuilder.BuildRestResultFuncForMethod("PatchBranch", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.BranchInput.BranchInput), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Wire.WireValidateOutput.WireValidateOutput> global::BeldaRo.Abstractions.IWireApiService.PostWireValidate(string apiKey, string bearerToken, BeldaRo.Data.Wire.WireValidateInput.WireValidateInput request, Int32 languageid, string ApiVersion)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid, ApiVersion };
                return ((Task<BeldaRo.Data.Wire.WireValidateOutput.WireValidateOutput>)requestBuilder.BuildRestResultFuncForMethod("PostWireValidate", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.WireValidateInput.WireValidateInput), typeof(Int32), typeof(String) })(Client, arguments));
            }


            Task<BeldaRo.Data.Wire.WireOutput.WireOutput> global::BeldaRo.Abstractions.IWireApiService.PostWire(string apiKey, string bearerToken, BeldaRo.Data.Wire.WireInput.WireInput request, Int32 languageid, System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid, cancellationToken };
                return ((Task<BeldaRo.Data.Wire.WireOutput.WireOutput>)requestBuilder.BuildRestResultFuncForMethod("PostWire", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.WireInput.WireInput), typeof(Int32), typeof(CancellationToken) })(Client, arguments));
            }


            Task<BeldaRo.Data.Wire.SummaryOutput.SummaryOutput> global::BeldaRo.Abstractions.IWireApiService.GetSummary(string apiKey, string bearerToken, string PreparationId, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, PreparationId, languageid };
                return ((Task<BeldaRo.Data.Wire.SummaryOutput.SummaryOutput>)requestBuilder.BuildRestResultFuncForMethod("GetSummary", new Type[] { typeof(String), typeof(String), typeof(String), typeof(Int32) })(Client, arguments));
            }


            Task<BeldaRo.Data.Wire.PostPaymentOutput.PostPaymentOutput> global::BeldaRo.Abstractions.IWireApiService.PostPayment(string apiKey, string bearerToken, BeldaRo.Data.Wire.PostPaymentInput.PostPaymentInput request, Int32 languageid)
            {
                var arguments = new object[] { apiKey, bearerToken, request, languageid };
                return ((Task<BeldaRo.Data.Wire.PostPaymentOutput.PostPaymentOutput>)requestBuilder.BuildRestResultFuncForMethod("PostPayment", new Type[] { typeof(String), typeof(String), typeof(BeldaRo.Data.Wire.PostPaymentInput.PostPaymentInput), typeof(Int32) })(Client, arguments));
            }
        }
    }
}
