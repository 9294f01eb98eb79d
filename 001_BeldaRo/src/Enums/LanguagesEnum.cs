/*
 * Language ids start at 1, so default(LanguagesEnum), 0, names no member.
 */
namespace BeldaRo.Enums
{
    public enum LanguagesEnum
    {
        English = 1,
        Spanish = 2,
    }
}
