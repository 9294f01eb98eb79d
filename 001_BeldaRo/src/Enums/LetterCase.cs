/*
 * Text casing choice; Default is zero, so unset values keep Default.
 */
namespace BeldaRo.Enums
{
    public enum LetterCase
    {
        Default,

        Lower,

        Upper,
    }
}
