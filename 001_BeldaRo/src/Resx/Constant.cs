namespace BeldaRo.Resx
{
    public static class Constant
    {
        public const string TimedOut = "Session timed out";
        public const string PasswordEntry = "Password";
        public const string ForgotYourPassword = "Forgot your password?";
        public const string IagreeToThe = "I agree to the";
        public const string TermsAndConditions = "Terms and Conditions";
        public const string AllTermsAndConditionsFullName = "User Agreement and Terms and Conditions";
        public const string IaccepttheTermsandPrivacyAgreement = "I accept the Terms and Privacy Agreement";
        public const string Next = "Next";
        public const string Save = "Save";
    }
}
