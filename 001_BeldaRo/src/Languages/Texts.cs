/*
 * Each static property looks up the resource key equal to its own name through
 * TranslateExtension.GetString, on every read. Nothing is cached here, so a read after the
 * language changes gets whatever GetString returns for the new language. The key comes from
 * nameof, so the property name and the resource key must stay identical, misspellings included.
 */
using BeldaRo.Extensions;

namespace BeldaRo.Languages
{
    /// <summary>
    /// Texts in the chosen language shown where the page's bindings give none.
    /// </summary>
    public static class Texts
    {
        /// <summary>
        /// Renaming any property here silently changes the key it asks for. Rename the resource
        /// entry with it, or the lookup asks for a key that does not exist.
        /// </summary>
        public static string AddNewRecipientwords => TranslateExtension.GetString(nameof(AddNewRecipientwords));
        public static string AddNewRecipientInformation => TranslateExtension.GetString(nameof(AddNewRecipientInformation));
        public static string ADDBANKACCOUNTMETODPAGETITLE => TranslateExtension.GetString(nameof(ADDBANKACCOUNTMETODPAGETITLE));
        public static string informacion_registro_label => TranslateExtension.GetString(nameof(informacion_registro_label));
        public static string routing_number => TranslateExtension.GetString(nameof(routing_number));
        public static string account_number_label => TranslateExtension.GetString(nameof(account_number_label));
        public static string street => TranslateExtension.GetString(nameof(street));
        public static string city => TranslateExtension.GetString(nameof(city));
        public static string state => TranslateExtension.GetString(nameof(state));
        public static string postal_code => TranslateExtension.GetString(nameof(postal_code));
        public static string address_label => TranslateExtension.GetString(nameof(address_label));
        public static string AddFollwingInformationMessageLabel => TranslateExtension.GetString(nameof(AddFollwingInformationMessageLabel));
        public static string firm_update_label => TranslateExtension.GetString(nameof(firm_update_label));
        public static string pass_travesity_to_next_step_update_bank_details_message_label => TranslateExtension.GetString(nameof(pass_travesity_to_next_step_update_bank_details_message_label));
        public static string dire_user_same__record => TranslateExtension.GetString(nameof(dire_user_same__record));
        public static string do_not_accept_text_messages => TranslateExtension.GetString(nameof(do_not_accept_text_messages));
        /// <summary>
        /// Names such as this one with a leading underscore, or dire_user_same__record with a
        /// double underscore, are kept as written because they are the keys.
        /// </summary>
        public static string _deposit_messages_to_mobile => TranslateExtension.GetString(nameof(_deposit_messages_to_mobile));
        public static string entered_request_correct_re_check_message_label => TranslateExtension.GetString(nameof(entered_request_correct_re_check_message_label));
        public static string is_recipient_address_same_as_identification_address_edit_recipient_message => TranslateExtension.GetString(nameof(is_recipient_address_same_as_identification_address_edit_recipient_message));
    }
}
