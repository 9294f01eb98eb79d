/*
 * Holds build-time configuration. Constants has service endpoints, keys, contact details and
 * feature switches, and StringConstants has shared Preferences keys and language tags. Every
 * member is const, so its value is copied into each referencing assembly when that assembly is
 * built, and changing one means rebuilding its users.
 */
namespace BeldaRo
{
    public static class Constants
    {
        public const string IM_ServicesApiBaseUrl = "https://api.moneysend.example";
        /// <summary>
        /// BiometricUtils passes IM_ApiSubcriptionKey with every PostLogin and GetProfile call.
        /// </summary>
        public const string IM_ApiSubcriptionKey = "YOUR_API_SUBSCRIPTION_KEY";
        public const string IM_ApiChannel = "17";
        public const string IM_ApiPartnerId = "1";
        /// <summary>
        /// These switches are constants, so any branch they guard is fixed at build time.
        /// </summary>
        public const bool IM_UseGetTerritoryValidationByIP = false;
        public const bool IM_UseManualGPS = false;
        public const string IM_URI_UserAgreement_ENG = "https://www.moneysend.example/about-us/user-agreement";
        public const string IM_URI_UserAgreement_ESP = "https://www.moneysend.example/es/about-us/user-agreement";

        public const string IM_URI_LegalNotice_ENG = "https://www.moneysend.example/about-us/legal-notices";
        public const string IM_URI_LegalNotice_ESP = "https://www.moneysend.example/es/about-us/legal-notices";


        public const string IM_URI_PrivacyPolicy_ENG = "https://www.moneysend.example/about-us/privacy-policy";
        public const string IM_URI_PrivacyPolicy_ESP = "https://www.moneysend.example/es/about-us/privacy-policy";

        public const string IM_URI_DisclosureConsent_ENG = "https://www.moneysend.example/about-us/disclosure-consent";
        public const string IM_URI_DisclosureConsent_ESP = "https://www.moneysend.example/es/about-us/disclosure-consent";

        public const string IM_URI_Faq_ENG = "https://www.moneysend.example/en/about-us/faq";
        public const string IM_URI_Faq_ESP = "https://www.moneysend.example/es/about-us/faq";

        public const string IM_URI_SECURITY_TIPS_ENG = "https://www.moneysend.example/about-us/security-tips";
        public const string IM_URI_SECURITY_TIPS_ESP = "https://www.moneysend.example/es/about-us/security-tips";

        public const string IM_URI_TERMS_ENG = "https://www.moneysend.example/about-us/terms";
        public const string IM_URI_TERMS_ESP = "https://www.moneysend.example/es/about-us/terms";

        public const string IM_Email_Support = "webcs@moneysend.example";
        public const string IM_Email_Compliance = "compliance@moneysend.example";
        public const string IM_Phone_Support = "18005550100";


        public const bool UseAccessibilityLabels = true;

        public const string Cybersource_KeyId = "YOUR_CYBERSOURCE_KEY_ID";
        public const string Cybersource_MerchantId = "YOUR_CYBERSOURCE_MERCHANT_ID";
        public const string Cybersource_MerchantReferenceCode = "moneysendcorp";
        /// <summary>
        /// Cybersource_Host is combined with the path constants below to form request targets.
        /// Cybersource_Reverse contains a {0} slot, so it must go through string.Format with the
        /// value for that path segment. For example, Format(Cybersource_Reverse, "abc") gives
        /// /pts/v2/payments/abc/reversals.
        /// </summary>
        public const string Cybersource_Host = "api.cybersource.com";
        public const string Cybersource_Payments = "/pts/v2/payments";

        public const string Cybersource_Reverse = "/pts/v2/payments/{0}/reversals";
        public const string Cybersource_ClientId = "cybs-rest-sdk-dotnet-0.0.1.3";
        public const string Cybersource_ContenType = "application/json";
        public const string Cybersource_Accept = "*/*";
        public const string Cybersource_UserAgent = "Swagger-Codegen/1.0.0/csharp";
        /// <summary>
        /// Names the HMAC algorithm with SHA-256 as a string; it is an identifier, not key
        /// material.
        /// </summary>
        public const string Cybersource_Algorithm = "HmacSHA256";

        public const string BranchIo_Key = "YOUR_BRANCH_KEY";
        /// <summary>
        /// These Branch flags are the strings "false", not bools, so consumers have to compare or
        /// parse text.
        /// </summary>
        public const string BranchIo_TestModeEnabled = "false";
        public const string BranchIo_AutoLinkDisable = "false";
        public const string BranchIo_DataHost = "app.moneysend.example";
        public const string BranchIo_AlternateDataHost = "alternate.moneysend.example";
        public const string BranchIo_CustomScheme = "moneysendapp";


        /// <summary>
        /// App Center keys are kept separately for each platform.
        /// </summary>
        public const string AppCenter_KeyIOS = "YOUR_APPCENTER_IOS_KEY";
        public const string AppCenter_KeyAndroid = "YOUR_APPCENTER_ANDROID_KEY";


        /// <summary>
        /// This is a relative path with no host of its own.
        /// </summary>
        public const string Notifications_ServiceEndpoint      = "/notifications/api/devices";
        public const string Notifications_ListenConnectionString = "YOUR_NOTIFICATIONS_LISTEN_CONNECTION_STRING";
        public const string Notifications_HubName = "YOUR_NOTIFICATION_HUB_NAME";
        public const string Notifications_ChannelName             = "my_notification_channel";
        public const string Notifications_SubscriptionTags        = "default";
        public const string Notifications_FCMTemplateBody         = "{\\data\\:{\\message\\:\\$(messageParam)\\}}";
        public const string Notifications_APNTemplateBody           = "{\\aps\\:{\\alert\\:\\$(messageParam)\\}}";
        /// <summary>
        /// These are key names for cached notification state, not the cached values themselves.
        /// </summary>
        public const string Notifications_CachedDeviceTokenKey      = "cached_device_token";
        public const string Notifications_CachedTagsKey             = "cached_tags";

        /// <summary>
        /// This template takes the key at {0} and the search input at {1}. The by-place-id template
        /// reverses that order, with the place id at {0} and the key at {1}, so the two need their
        /// arguments in different orders.
        /// </summary>
        public const string GooglePlaces_ApiUrl = "https://maps.googleapis.com/maps/api/place/autocomplete/json?key={0}&input={1}&inputtype=textquery";
        public const string GooglePlaces_ApiUrl_byPlaceId = "https://maps.googleapis.com/maps/api/place/details/json?place_id={0}&key={1}";
        public const string GooglePlaces_ApiKey = "YOUR_GOOGLE_PLACES_API_KEY";

        public const string AppVersionNumber = "7.20220831.4";
        public const int RetryLimits = 3;


        public const string AppStoreId = "YOUR_APP_STORE_ID";
        /// <summary>
        /// The App Store URL ends right after "id", so it forms a complete link only once
        /// AppStoreId is appended. PlayStoreUrl likewise ends with "id=" and needs an app package
        /// name appended.
        /// </summary>
        public const string AppStoreUrl = "https://apps.apple.com/us/app/moneysend/id";
        public const string PlayStoreUrl = "https://play.google.com/store/apps/details?id=";
    }

    /// <summary>
    /// Several keys here match the literals BiometricUtils uses: "PreparationId", "IsLogged",
    /// "BearerToken", "HasActiveBiometrics" and "HasActiveBiometricsIOS". Renaming one side without
    /// the other splits the stored value across two keys.
    /// </summary>
    public static class StringConstants
    {

        public const string UNKNOWN = "unknown";
        public const string CLOSE = "Close";
        public const string MINIMIZE = "Minimize";
        public const string OFFLINE = "offline";
        public const string STARTCHAT = "Startchat";
        /// <summary>
        /// BiometricUtils compares the stored Language against "en-US", which matches
        /// ENGLISH_IDIOM, and treats any other value as Spanish.
        /// </summary>
        public const string SPANISH_IDIOM = "es-MX";
        public const string ENGLISH_IDIOM = "en-US";

        public const string ABOUTPAGE = "//AboutPage";

        public const string PREPARATIONID = "PreparationId";
        public const string ISLOGGED = "IsLogged";
        public const string BEAREARTOKEN = "BearerToken";
        public const string HASACTIVEBIOMETRICS = "HasActiveBiometrics";
        public const string HASACTIVEBIOMETRICSIOS = "HasActiveBiometricsIOS";
        public const string APIVersion = "2";
        public const string UpdateNumberVersion = "UpdateNumberVersion";
    }

}
