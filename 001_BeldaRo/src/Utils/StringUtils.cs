/*
 * String extension that removes accents, and with them every character other than ASCII letters,
 * digits and spaces.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace BeldaRo.Utils
{
    public static class StringUtils
    {
        public static string WhitoutAccents(this string textToNormalize)
        {
            try
            {
                if (!string.IsNullOrEmpty(textToNormalize))
                {
                    // FormD splits an accented letter into its base letter plus a combining mark,
                    // and the regex then drops the marks along with all other disallowed
                    // characters, so "Ação!" becomes "Acao".
                    var replacedWithAccents = textToNormalize.Normalize(NormalizationForm.FormD);

                    var regex = new Regex("[^a-zA-Z0-9 ]");
                    return regex.Replace(replacedWithAccents, "");

                }
                return textToNormalize;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return textToNormalize;
            }
        }
    }
}
