/*
 * Carries a new culture as a message payload. The name-based constructor builds the CultureInfo,
 * which throws for an unknown culture name.
 */
using System.Globalization;

namespace BeldaRo.Localization
{
    public class CultureChangedMessage
    {
        public CultureInfo NewCultureInfo { get; private set; }

        public CultureChangedMessage(string lngName) : this(new CultureInfo(lngName))
        {
        }

        public CultureChangedMessage(CultureInfo newCultureInfo)
        {
            NewCultureInfo = newCultureInfo;
        }
    }
}
