/*
 * Turns a JSON error response body into a list of field and message entries and shows them in an
 * ErrorsPopup, using App Center to record parse failures and exceptions. GetErrors and GetErrorsN
 * share the same parsing loop. GetErrors hides the loading dialog, awaits the popup and can skip
 * it for verification-code errors, while GetErrorsN shows it synchronously. When parsing yields no
 * usable entry, both fall back to one "Generic" entry holding the raw content.
 */
using Acr.UserDialogs;
using BeldaRo.Localization;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace BeldaRo.Utils
{
    public static class HandleError
    {
        /// <summary>
        /// Prefix of the Analytics event names sent from this class.
        /// </summary>
        public static string TAG = "HandleError";
        /// <summary>
        /// Returns the parsed entries, or a single Generic entry with the raw content when none
        /// could be built; any popup has already been shown by the time it returns. Passing
        /// withExceptionCode shows the popup even for verification-code errors.
        /// </summary>
        public static async Task<List<Errors>> GetErrors(INavigation Navigation, string content, bool withExceptionCode = false)
        {
            var result = new List<Errors>();
            try
            {
                // Stays null when the body is not valid JSON, so the loop below is skipped and the
                // Generic fallback is used.
                dynamic data = null;
                try
                {
                    data = JsonConvert.DeserializeObject<dynamic>(content);
                }
                catch (Exception)
                {
                    var properties = new Dictionary<string, string>
                    {
                        { "Content", content}
                    };
                    // Invalid JSON is logged as an Analytics event carrying the raw body, not as a
                    // crash.
                    Analytics.TrackEvent($"{TAG}-InvalidJsonFormat", properties);
                }

                
                if (data != null && data.errors != null)
                {
                    // When errors is a JSON object, each item is one of its properties, whose Name
                    // is the field and whose Value is the message array; for example
                    // {"errors":{"Email":["Required"]}} gives FieldName "Email:" and Messages
                    // ["Required"].
                    foreach (var error in data.errors)
                    {
                        var item = new Errors();

                        PropertyInfo[] properties = error.GetType().GetProperties();
                        if (properties != null)
                        {
                            foreach (PropertyInfo prop in properties)
                            {
                                if (prop.Name.Equals("Name") && !result.Any(a => a.FieldName.Equals(prop.GetValue(error).ToString())))
                                {
                                    // Stored names carry a trailing colon, which the
                                    // verification-code checks in the finally block match against.
                                    item.FieldName = prop.GetValue(error).ToString() + ":";
                                }
                                else if (prop.Name.Equals("Value"))
                                {
                                    // The Value is turned back into JSON text and parsed as a list
                                    // of strings; a value that is not a string array throws, which
                                    // ends the whole loop in the outer catch while keeping the
                                    // entries already added.
                                    var messages = JsonConvert.DeserializeObject<List<string>>(prop.GetValue(error).ToString());
                                    foreach (var message in messages)
                                    {
                                        if (item.Messages == null)
                                        {
                                            item.Messages = new List<string>();
                                        }
                                        item.Messages.Add(message);
                                    }
                                }
                            }

                            // Entries without a name or without any message are dropped.
                            if (!string.IsNullOrEmpty(item.FieldName) && item.Messages != null && item.Messages.Count > 0)
                            {
                                result.Add(item);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                // The loading dialog is hidden in every case, including after an exception.
                UserDialogs.Instance.HideLoading();
                if (result != null && result.Count > 0)
                {
                    // The popup is skipped when any entry is a verification-code error, matched
                    // case-insensitively including the colon, though the entries are still
                    // returned; withExceptionCode forces the popup.
                    if (!result.Any(a => a.FieldName.ToUpper().Equals("VERIFICATIONCODE:") ||
                        a.FieldName.ToUpper().Equals("INVALIDVERIFICATIONCODE:") || a.FieldName.ToUpper().Equals("VERIFICATIONCODEEXPIRED:")) || withExceptionCode)
                    {
                        await Navigation.ShowPopupAsync(new ErrorsPopup(result));
                    }                        
                }
                else
                {
                    // No usable entry was parsed, so the raw response text is shown under the
                    // Generic name.
                    var erro = new List<string>();
                    erro.Add(content);
                    var defaultException = new Errors("Generic", erro);
                    result.Add(defaultException);

                    await Navigation.ShowPopupAsync(new ErrorsPopup(result));
                }

            }
            // Task.Run only wraps the list that is already built; all the work above has finished
            // by this point.
            return await Task.Run(() => result);
        }

        /// <summary>
        /// Synchronous counterpart of GetErrors: it does not hide the loading dialog, has no
        /// verification-code exception, and tracks invalid JSON as a crash rather than an Analytics
        /// event.
        /// </summary>
        public static void GetErrorsN(INavigation Navigation, string content)
        {
            var result = new List<Errors>();
            try
            {
                dynamic data = JsonConvert.DeserializeObject<dynamic>(content);
                if (data != null && data.errors != null)
                {
                    foreach (var error in data.errors)
                    {
                        var item = new Errors();

                        PropertyInfo[] properties = error.GetType().GetProperties();
                        if (properties != null)
                        {
                            foreach (PropertyInfo prop in properties)
                            {
                                if (prop.Name.Equals("Name") && !result.Any(a => a.FieldName.Equals(prop.GetValue(error).ToString())))
                                {
                                    item.FieldName = prop.GetValue(error).ToString() + ":";
                                }
                                else if (prop.Name.Equals("Value"))
                                {
                                    var messages = JsonConvert.DeserializeObject<List<string>>(prop.GetValue(error).ToString());
                                    foreach (var message in messages)
                                    {
                                        if (item.Messages == null)
                                        {
                                            item.Messages = new List<string>();
                                        }
                                        item.Messages.Add(message);
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(item.FieldName) && item.Messages != null && item.Messages.Count > 0)
                            {
                                result.Add(item);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {

                if (result != null && result.Count > 0)
                {
                    try
                    {
                        // Failures while showing the popup for parsed entries are swallowed; the
                        // fallback popup below is not wrapped, so its exceptions reach the caller.
                        Navigation.ShowPopup(new ErrorsPopup(result));
                    }
                    catch (Exception e){ /* Just Ignore... */ }
                }
                else
                {
                    var erro = new List<string>();
                    erro.Add(content);
                    var defaultException = new Errors("Generic", erro);
                    result.Add(defaultException);

                    Navigation.ShowPopup(new ErrorsPopup(result));
                }

            }
        }

        /// <summary>
        /// Reports the exception to App Center Crashes and attaches text as fileName.json only when
        /// both are non-blank; a failure while reporting is itself reported.
        /// </summary>
        public static void AppCenterAttachments(Exception exception, string text = null, string fileName = null)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(text) && !string.IsNullOrWhiteSpace(fileName))
                    Crashes.TrackError(exception, null, ErrorAttachmentLog.AttachmentWithText(text, $"{fileName}.json"));
                else
                    Crashes.TrackError(exception);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Being async void, this method cannot be awaited and its exceptions cannot reach the
        /// caller, so all of them are tracked here.
        /// </summary>
        public static async void ShowUnhandleErrorAlert(INavigation Navigation, string goBack)
        {
            try
            {
                UserDialogs.Instance.HideLoading();
                // ConfirmAsync returns true for the Stay button, which is passed as the OK text,
                // and false for Back, passed as the cancel text.
                var goTo = await UserDialogs.Instance.ConfirmAsync
                (
                     AppResources.UnhandledError_Label,
                     AppResources.UnhandledError_Title,
                     AppResources.UnhandledError_Stay_Label,
                     AppResources.UnhandledError_Back_Label
                 );

                if (!goTo)
                {
                    // Choosing Back navigates to goBack as a Shell route.
                    await Shell.Current.GoToAsync(goBack);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
    }
    /// <summary>
    /// One field's error messages, as listed by ErrorsPopup.
    /// </summary>
    public class Errors
    {
        public string FieldName { get; set; }
        public List<string> Messages { get; set; }
        public Errors()
        { }
        /// <summary>
        /// Copies messages into a new list, so later changes to the caller's list do not affect
        /// this entry.
        /// </summary>
        public Errors(string fieldName, List<string> messages)
        {
            FieldName = fieldName;
            Messages = new List<string>(messages);
        }
    }
}
