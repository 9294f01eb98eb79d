// Stand-in for CreditCardValidator: brand from the number's prefix, valid by brand length and the Luhn check.
using System.Linq;

namespace CreditCardValidator
{
    public enum CardIssuer
    {
        Unknown,
        Visa,
        MasterCard
    }

    /// <summary>
    /// Detects the brand of a card number and checks it.
    /// </summary>
    public class CreditCardDetector
    {
        private readonly string digits;

        public CreditCardDetector(string cardNumber)
        {
            digits = new string((cardNumber ?? string.Empty).Where(char.IsDigit).ToArray());
            Brand = DetectBrand(digits);
        }

        public CardIssuer Brand { get; }

        /// <summary>
        /// A known brand, a length that brand uses, and a passing Luhn check.
        /// </summary>
        public bool IsValid()
        {
            bool length = Brand == CardIssuer.Visa ? digits.Length is 13 or 16 or 19 : Brand == CardIssuer.MasterCard && digits.Length == 16;
            return length && Luhn(digits);
        }

        private static CardIssuer DetectBrand(string number)
        {
            if (number.StartsWith("4"))
            {
                return CardIssuer.Visa;
            }
            if (number.Length >= 2)
            {
                int two = int.Parse(number.Substring(0, 2));
                if (two >= 51 && two <= 55)
                {
                    return CardIssuer.MasterCard;
                }
            }
            if (number.Length >= 4)
            {
                int four = int.Parse(number.Substring(0, 4));
                if (four >= 2221 && four <= 2720)
                {
                    return CardIssuer.MasterCard;
                }
            }
            return CardIssuer.Unknown;
        }

        private static bool Luhn(string number)
        {
            int sum = 0;
            for (int i = 0; i < number.Length; i++)
            {
                int d = number[number.Length - 1 - i] - '0';
                if (i % 2 == 1)
                {
                    d *= 2;
                    if (d > 9)
                    {
                        d -= 9;
                    }
                }
                sum += d;
            }
            return sum % 10 == 0;
        }
    }
}
