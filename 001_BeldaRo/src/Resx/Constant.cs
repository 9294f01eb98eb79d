/*
 * Each property reads AppResources on every access, with no caching. IagreeToThe and
 * IaccepttheTermsandPrivacyAgreement both return SignIn_PasswordEntry_IAccept, so editing that
 * resource changes both.
 */
using BeldaRo.Localization;

namespace BeldaRo.Resx
{
    /// <summary>
    /// Texts of the password page, read from AppResources so they follow the language.
    /// </summary>
    public static class Constant
    {
        public static string TimedOut => AppResources.SignIn_SessionExpiredLabel;
        public static string PasswordEntry => AppResources.SignIn_PasswordEntry_Placeholder;
        public static string ForgotYourPassword => AppResources.SignIn_PasswordEntry_ForgotPassword;
        public static string IagreeToThe => AppResources.SignIn_PasswordEntry_IAccept;
        public static string TermsAndConditions => AppResources.SignIn_Password_UserAgreementAndTermsAndConditionsLabel;
        public static string AllTermsAndConditionsFullName => AppResources.SignIn_Password_AgreementsActionSheet_UserAgreementAndTermsAndConditionsOption;
        public static string IaccepttheTermsandPrivacyAgreement => AppResources.SignIn_PasswordEntry_IAccept;
        public static string Next => AppResources.Common_NextButton;
        public static string Save => AppResources.Save;
    }
}
