/*
 * Tests a string against a regular expression, building a new Regex on every call.
 */
namespace BeldaRo.Extensions
{
	using System.Text.RegularExpressions;

    public static class RegExExtension
    {
        public static bool IsValid(this string input, string expression)
        {
			Regex regex = new Regex(expression);
			return regex.IsMatch(input);
        }
    }
}
