// Stand-in for the backend's storage: what the app sends, kept in memory, plus the seed reference data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend
{
    #region Seed

    /// <summary>Reference data read from seed.json.</summary>
    public class Seed
    {
        public JsonObject AppVersion { get; set; }
        public JsonObject PasswordRequirements { get; set; }
        public JsonArray PhoneRequirements { get; set; }
        public JsonObject ConfigValues { get; set; }
        public JsonArray Banner { get; set; }
        public List<Country> Countries { get; set; }
        public JsonArray DeliveryMethods { get; set; }
        public List<Style> Styles { get; set; }
        public List<PayType> PaymentMethods { get; set; }
        public List<Promo> PromoCodes { get; set; }
        public List<Payer> Payers { get; set; }
        public List<Branch> Branches { get; set; }
        public List<AccountType> AccountTypes { get; set; }
        public List<string> MandatoryFields { get; set; }
        public JsonArray RecipientIdTypes { get; set; }
        public JsonArray IdTypes { get; set; }
        public JsonArray IncomeTypes { get; set; }
        public JsonArray Purposes { get; set; }
        public JsonArray SourcesOfFunds { get; set; }
        public JsonArray Relations { get; set; }
        public JsonArray Occupations { get; set; }
        public List<Address> Addresses { get; set; }
        public Limits Limits { get; set; }
    }

    /// <summary>Amounts in USD over which a transfer is refused, needs the sender's documents, or is held.</summary>
    public class Limits
    {
        public double MonthlyAmount { get; set; }
        public double ComplianceAmount { get; set; }
        public double HoldAmount { get; set; }
    }

    public class Country
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public double Fee { get; set; }
        public List<Currency> Currencies { get; set; }
        public List<State> States { get; set; }
    }

    public class Currency
    {
        public string Code { get; set; }
        public string FlagUrl { get; set; }
        public double Rate { get; set; }
    }

    public class State
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Abbr { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public List<string> Cities { get; set; }
    }

    public class Style
    {
        public int StyleId { get; set; }
        public string StyleName { get; set; }
        public string PaymentMethodTxt { get; set; }
        public string DeliveryTxt { get; set; }
        public bool IsAvailable { get; set; }
        public bool IsDefault { get; set; }
        public double Fee { get; set; }
        public double RateBonus { get; set; }
    }

    public class PayType
    {
        public int SenderPaymentMethodId { get; set; }
        public string PaymentMethodDescription { get; set; }
        public double Fee { get; set; }
        public string DeliveryTime { get; set; }
        public List<int> Styles { get; set; }
    }

    public class Promo
    {
        public string Code { get; set; }
        public double FeeDiscount { get; set; }
        public double RateBonus { get; set; }
    }

    public class Payer
    {
        public string PayerCode { get; set; }
        public int PayerId { get; set; }
        public string PayerName { get; set; }
        public string Country { get; set; }
        public string FxGroupName { get; set; }
        public double RateBonus { get; set; }
        public string LogoUrl { get; set; }
        public bool Cash { get; set; }
        public bool Bank { get; set; }
        public bool HomeDelivery { get; set; }
        public bool NeedRcvId { get; set; }
    }

    public class Branch
    {
        public int BranchId { get; set; }
        public string PayerCode { get; set; }
        public string City { get; set; }
        public string BrPlaceName { get; set; }
        public string BrAddress { get; set; }
        public string MonFriHours { get; set; }
        public string SatHours { get; set; }
        public string SunHours { get; set; }
    }

    public class AccountType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Es { get; set; }
    }

    public class Address
    {
        public string PlaceId { get; set; }
        public string StreetNumber { get; set; }
        public string Route { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string StateName { get; set; }
        public string Zip { get; set; }
    }

    #endregion

    #region Kept data

    public class User
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public int SenderId { get; set; }
        public bool AllowNotifications { get; set; } = true;
        public HashSet<string> TrustedDevices { get; } = new HashSet<string>();
        public Dictionary<string, object> Profile { get; } = new Dictionary<string, object>();
        public List<Recipient> Recipients { get; } = new List<Recipient>();
        public List<PaymentMethod> PaymentMethods { get; } = new List<PaymentMethod>();
        public List<Transfer> Transfers { get; } = new List<Transfer>();
        public List<JsonObject> Documents { get; } = new List<JsonObject>();
        public List<string> Images { get; } = new List<string>();
    }

    public class Recipient
    {
        public long RecipientId { get; set; }
        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<BankAccount> BankAccounts { get; } = new List<BankAccount>();

        public string F(string key) => Fields.TryGetValue(key, out var v) && v != null ? v : "";

        public string FullName => string.Join(" ", new[] { F("FirstName"), F("Last1"), F("Last2") }.Where(s => s != "")) is var n && n != "" ? n : F("FullName");
    }

    public class BankAccount
    {
        public long AccountId { get; set; }
        public string AccountNumber { get; set; }
        public int AccountTypeId { get; set; }
        public string PayerCode { get; set; }
        public string BankName { get; set; }
        public string BranchCode { get; set; }
        public string Country { get; set; }
        public string LogoUrl { get; set; }
    }

    public class PaymentMethod
    {
        public int Id { get; set; }
        public int SenderPaymentMethodId { get; set; }
        public string Description { get; set; }
        public string CardTypeCode { get; set; }
        public string FourDigits { get; set; }
        public JsonObject Input { get; set; }
    }

    /// <summary>One transfer session, from startpreparation to the wire.</summary>
    public class Prep
    {
        public string Id { get; set; }
        public string TransactionId { get; set; }
        public string OriState { get; set; }
        public DateTimeOffset Created { get; set; } = DateTimeOffset.UtcNow;
        public string DestCountry { get; set; }
        public string DestCurrency { get; set; }
        public int TranTypeId { get; set; }
        public string DeliveryType { get; set; }
        public int StyleId { get; set; }
        public Quote Quote { get; set; }
        public string PromoCode { get; set; }
        public long? RecipientId { get; set; }
        public string PayerCode { get; set; }
        public int? BranchId { get; set; }
        public long? BankAccountId { get; set; }
        public int? PaymentMethodId { get; set; }
        public string Pin { get; set; }
    }

    public class Quote
    {
        public double Rate { get; set; }
        public double OriAmount { get; set; }
        public double DestAmount { get; set; }
        public double Fee { get; set; }
        public double Discount { get; set; }
        public double Total => Math.Round(OriAmount + Fee - Discount, 2);
    }

    public class Transfer
    {
        public string Pin { get; set; }
        public DateTime Date { get; set; }
        public Prep Prep { get; set; }
        public Recipient Recipient { get; set; }
        public string PayerName { get; set; }
        public string PaymentMethod { get; set; }
        public JsonObject Input { get; set; }
        public bool Paid { get; set; }
    }

    /// <summary>A sent verification code and what it unlocks.</summary>
    public class Pending
    {
        public string Purpose { get; set; }
        public string Email { get; set; }
        public string Code { get; set; }
        public JsonObject Data { get; set; }
    }

    #endregion

    /// <summary>Everything the stand-in keeps, one instance per server.</summary>
    public class Store
    {
        public Seed Seed { get; }
        public Dictionary<string, User> Users { get; } = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Tokens { get; } = new Dictionary<string, string>();
        public Dictionary<string, Pending> Codes { get; } = new Dictionary<string, Pending>();
        public Dictionary<string, string> LocationHashes { get; } = new Dictionary<string, string>();
        public Dictionary<string, Prep> Preps { get; } = new Dictionary<string, Prep>(StringComparer.OrdinalIgnoreCase);
        public List<JsonObject> Authorizations { get; } = new List<JsonObject>();
        public List<string> Notifications { get; } = new List<string>();
        public Dictionary<string, string> Devices { get; } = new Dictionary<string, string>();
        private int lastId = 1000;

        public Store()
        {
            using var stream = File.OpenRead(typeof(Store).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "SeedFile").Value);
            Seed = JsonSerializer.Deserialize<Seed>(stream, new JsonSerializerOptions(JsonSerializerDefaults.Web));
        }

        public int NextId() => ++lastId;

        public string NewToken(User user)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            Tokens[token] = user.Email;
            return token;
        }

        /// <summary>The user of an Authorization header "bearer &lt;token&gt;", or null.</summary>
        public User UserFor(string authorization)
        {
            var parts = (authorization ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2 && parts[0].Equals("bearer", StringComparison.OrdinalIgnoreCase) && Tokens.TryGetValue(parts[1].Trim(), out var email) && Users.TryGetValue(email, out var user))
            {
                return user;
            }
            return null;
        }

        /// <summary>Sends a new random code (to the console) and returns its transaction id.</summary>
        public string SendCode(string purpose, string email, JsonObject data = null)
        {
            var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            var transactionId = Guid.NewGuid().ToString();
            Codes[transactionId] = new Pending { Purpose = purpose, Email = email, Code = code, Data = data };
            Console.WriteLine($"verification code for {email}: {code}");
            return transactionId;
        }

        /// <summary>Takes the pending code of a transaction if the code and purpose match.</summary>
        public Pending TakeCode(string transactionId, string code, string purpose)
        {
            if (transactionId != null && Codes.TryGetValue(transactionId, out var p) && p.Purpose == purpose && p.Code != null && long.TryParse(code, out var n) && n == long.Parse(p.Code))
            {
                Codes.Remove(transactionId);
                return p;
            }
            return null;
        }

        public Country CountryOf(string abbr) => Seed.Countries.FirstOrDefault(c => c.Id.Equals(abbr ?? "", StringComparison.OrdinalIgnoreCase));

        public Payer PayerOf(string code) => Seed.Payers.FirstOrDefault(p => p.PayerCode.Equals(code ?? "", StringComparison.OrdinalIgnoreCase));

        /// <summary>The US state of a position, or null outside the US (rough boxes: lower 48, Alaska, Hawaii).</summary>
        public State UsStateAt(double lat, double lon)
        {
            bool inUs = (lat >= 24.4 && lat <= 49.5 && lon >= -125.0 && lon <= -66.8)
                || (lat >= 51.0 && lat <= 71.6 && lon >= -180.0 && lon <= -129.9)
                || (lat >= 18.8 && lat <= 22.4 && lon >= -160.4 && lon <= -154.7);
            return inUs ? CountryOf("USA").States.OrderBy(s => Math.Pow(s.Lat - lat, 2) + Math.Pow(s.Lon - lon, 2)).First() : null;
        }

        /// <summary>Prices a transfer from the seed rates: country fee, style and payment-method fees, payer and style rate bonus, promo.</summary>
        public Quote Price(string country, string currency, int styleId, string payerCode, int? senderPaymentMethodId, double? oriAmount, double? destAmount, string promoCode)
        {
            var c = CountryOf(country);
            var cur = c?.Currencies.FirstOrDefault(x => x.Code.Equals(currency ?? "", StringComparison.OrdinalIgnoreCase));
            if (cur == null)
            {
                return null;
            }
            var style = Seed.Styles.FirstOrDefault(s => s.StyleId == styleId);
            var promo = Seed.PromoCodes.FirstOrDefault(p => p.Code.Equals(promoCode ?? "", StringComparison.OrdinalIgnoreCase));
            var rate = Math.Round(cur.Rate * (1 + (style?.RateBonus ?? 0) + (PayerOf(payerCode)?.RateBonus ?? 0) + (promo?.RateBonus ?? 0)), 4);
            var fee = c.Fee + (style?.Fee ?? 0) + (Seed.PaymentMethods.FirstOrDefault(m => m.SenderPaymentMethodId == senderPaymentMethodId)?.Fee ?? 0);
            var ori = oriAmount ?? Math.Round((destAmount ?? 0) / rate, 2);
            return new Quote
            {
                Rate = rate,
                OriAmount = Math.Round(ori, 2),
                DestAmount = oriAmount.HasValue ? Math.Round(ori * rate, 2) : Math.Round(destAmount ?? 0, 2),
                Fee = Math.Round(fee, 2),
                Discount = Math.Round(Math.Min(promo?.FeeDiscount ?? 0, fee), 2)
            };
        }
    }
}
