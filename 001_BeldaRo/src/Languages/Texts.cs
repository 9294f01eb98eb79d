namespace BeldaRo.Languages
{
    /// <summary>
    /// English texts shown where the page's bindings give none.
    /// </summary>
    public static class Texts
    {
        public const string AddNewRecipientwords = "Add a new payment method";
        public const string AddNewRecipientInformation = "Enter your bank account information";
        public const string ADDBANKACCOUNTMETODPAGETITLE = "Add bank account";
        public const string informacion_registro_label = "Registration information";
        public const string routing_number = "Routing number";
        public const string account_number_label = "Account number";
        public const string street = "Street";
        public const string city = "City";
        public const string state = "State";
        public const string postal_code = "Postal code";
        public const string address_label = "Address";
        public const string AddFollwingInformationMessageLabel = "Add the following information";
        public const string firm_update_label = "Update";
        public const string pass_travesity_to_next_step_update_bank_details_message_label = "Continue to the next step";
        public const string dire_user_same__record = "Use the address on my profile";
        public const string do_not_accept_text_messages = "I do not accept text messages";
        public const string _deposit_messages_to_mobile = "Send deposit messages to my mobile";
        public const string entered_request_correct_re_check_message_label = "Check that the information you entered is correct";
        public const string is_recipient_address_same_as_identification_address_edit_recipient_message = "The statement address is the same as the address on my ID";
    }
}
