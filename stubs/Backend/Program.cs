// Stand-in for the app's backend server, the Places host and the card processor: the routes the app calls, answered from memory and seed.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

namespace Backend
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            BackendServer.Build(args).Run();
        }
    }

    /// <summary>Builds and starts the stand-in server.</summary>
    public static class BackendServer
    {
        /// <summary>Card processor answer: declined unless a test sets this.</summary>
        public static bool ApproveCards { get; set; }

        /// <summary>What the last built server keeps (tests read the codes it "sends" here).</summary>
        public static Store Store { get; private set; }

        /// <summary>Starts the server on the given URL (e.g. http://127.0.0.1:5080) and returns it running.</summary>
        public static WebApplication Start(string url)
        {
            var app = Build(new[] { "--urls", url });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();
            var store = Store = new Store();
            var gate = new SemaphoreSlim(1, 1);

            // One request at a time: the store is plain collections.
            app.Use(async (c, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    await next(c);
                }
                finally
                {
                    gate.Release();
                }
            });

            var auth = app.MapGroup("").AddEndpointFilter(async (ctx, next) =>
            {
                var user = store.UserFor(ctx.HttpContext.Request.Headers.Authorization);
                if (user == null)
                {
                    return Error("authorization", "Unauthorized", 401);
                }
                ctx.HttpContext.Items["user"] = user;
                return await next(ctx);
            });

            MapUser(app, auth, store);
            MapReference(app, auth, store);
            MapPricing(app, auth, store);
            MapRecipients(auth, store);
            MapSenders(auth, store);
            MapWire(auth, store);
            MapOutside(app, store);
            return app;
        }

        #region Helpers

        private static IResult J(object o) => Results.Json(o);

        private static IResult Error(string field, string message, int status = 400) =>
            Results.Json(new { message, errors = new Dictionary<string, string[]> { [field] = new[] { message } } }, statusCode: status);

        private static User U(HttpContext c) => (User)c.Items["user"];

        private static string Q(HttpContext c, string key) => c.Request.Query[key].ToString();

        private static double? QD(HttpContext c, string key) => double.TryParse(Q(c, key), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;

        private static int QI(HttpContext c, string key, int fallback) => int.TryParse(Q(c, key), out var i) && i > 0 ? i : fallback;

        private static async Task<JsonObject> Body(HttpContext c)
        {
            var options = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
            try
            {
                return await JsonNode.ParseAsync(c.Request.Body, options) as JsonObject ?? new JsonObject(options);
            }
            catch (System.Text.Json.JsonException)
            {
                return new JsonObject(options);
            }
        }

        private static string S(JsonObject o, string key) =>
            o?[key] is JsonValue v ? (v.TryGetValue<string>(out var s) ? s : v.ToJsonString()) : null;

        private static double? D(JsonObject o, string key) =>
            double.TryParse(S(o, key), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;

        private static bool Is(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>A message in the request's language: English for LanguageId 1, else Spanish.</summary>
        private static string Say(HttpContext c, string english, string spanish) => Is(c.Request.Headers["LanguageId"], "1") ? english : spanish;

        private static string BadCode(HttpContext c) => Say(c, "The verification code is not valid.", "El código de verificación no es válido.");

        private static string BadZip(HttpContext c) => Say(c, "Enter a 5-digit ZIP code.", "Ingresa un código postal de 5 dígitos.");

        private static string BadPassword(HttpContext c) => Say(c, "At least 8 characters, with upper case, lower case and a number.", "Al menos 8 caracteres, con mayúscula, minúscula y un número.");

        private static object Page<T>(IEnumerable<T> all, int size, int index)
        {
            var list = all.ToList();
            var pages = (list.Count + size - 1) / size;
            return new { page = index, pageSize = size, hasNextPage = index < pages, totalRecords = list.Count, totalPages = pages, records = list.Skip((index - 1) * size).Take(size) };
        }

        private static Dictionary<string, object> ProfileOf(User u)
        {
            var p = new Dictionary<string, object>(u.Profile)
            {
                ["senderId"] = u.SenderId,
                ["email"] = u.Email,
                ["allowNotifications"] = u.AllowNotifications
            };
            p["fullName"] = string.Join(" ", new[] { "firstName", "last1", "last2" }.Select(k => p.GetValueOrDefault(k) as string).Where(s => !string.IsNullOrWhiteSpace(s)));
            foreach (var k in new[] { "firstName", "last1", "last2", "address", "country", "state", "city", "zip", "phone", "citizenship" })
            {
                p.TryAdd(k, "");
            }
            p.TryAdd("defaultLanguageId", 2);
            p.TryAdd("smsNotification", false);
            p.TryAdd("dob", null);
            return p;
        }

        /// <summary>Copies the profile members a body sets (null means "leave as is").</summary>
        private static void SetProfile(User u, JsonObject b, params (string Key, string From)[] keys)
        {
            foreach (var (key, from) in keys)
            {
                var v = S(b, from);
                if (v != null)
                {
                    u.Profile[key] = key == "defaultLanguageId" ? int.Parse(v) : key == "smsNotification" ? bool.Parse(v) : v;
                }
            }
        }

        private static readonly (string, string)[] ProfileKeys =
        {
            ("firstName", "FirstName"), ("last1", "Last1"), ("last2", "Last2"), ("address", "Address"), ("country", "Country"), ("state", "State"),
            ("city", "City"), ("zip", "Zip"), ("phone", "Phone"), ("citizenship", "Citizenship"), ("dob", "dob"), ("defaultLanguageId", "DefaultLanguageId"), ("smsNotification", "SmsNotification")
        };

        private static object RecipientOf(Recipient r) => new
        {
            recipientId = r.RecipientId,
            fullName = r.FullName,
            firstName = r.F("FirstName"),
            last1 = r.F("Last1"),
            last2 = r.F("Last2"),
            nickname = r.F("Nickname"),
            country = r.F("Country"),
            countryAbbr = r.F("CountryAbbr"),
            state = r.F("State"),
            city = r.F("City"),
            zip = r.F("Zip"),
            phone = r.F("Phone"),
            address = r.F("Address"),
            cpf = r.F("Cpf"),
            imageUrl = "https://media.moneysend.example/recipients/default.png"
        };

        private static void SetRecipient(Recipient r, JsonObject b)
        {
            foreach (var k in new[] { "FirstName", "Last1", "Last2", "FullName", "Nickname", "Address", "City", "State", "Zip", "Country", "CountryAbbr", "Cpf", "Phone" })
            {
                var v = S(b, k);
                if (v != null)
                {
                    r.Fields[k] = v.Trim();
                }
            }
        }

        /// <summary>The preparation with this id, or null.</summary>
        private static Prep PrepOf(Store store, string id) => id != null && store.Preps.TryGetValue(id, out var p) ? p : null;

        #endregion

        #region User

        private static void MapUser(WebApplication app, RouteGroupBuilder auth, Store store)
        {
            app.MapGet("/user/api/password/requirements", () => J(store.Seed.PasswordRequirements));
            app.MapGet("/user/api/phone/requirements", (HttpContext c) => J(store.Seed.PhoneRequirements.Select(r => new { countryName = S(r.AsObject(), "countryName"), phoneRequirementsMessage = Say(c, S(r.AsObject(), "phoneRequirementsMessage"), S(r.AsObject(), "phoneRequirementsMessageEs")), phoneRegEx = S(r.AsObject(), "phoneRegEx") })));
            app.MapGet("/user/api/auth/validateemail", (HttpContext c) => J(new { email = Q(c, "Email"), exists = store.Users.ContainsKey(Q(c, "Email")) }));

            app.MapPost("/user/api/registration/validate", async (HttpContext c) =>
            {
                var b = await Body(c);
                var errors = new Dictionary<string, string[]>();
                foreach (var (field, key) in new[] { ("firstName", "FirstName"), ("last1", "LastName"), ("last2", "SecondLastName") })
                {
                    var v = S(b, key);
                    if (!string.IsNullOrEmpty(v) && !Regex.IsMatch(v.Trim(), key == "SecondLastName" ? @"^[\p{L} '.-]*$" : @"^[\p{L} '.-]+$"))
                    {
                        errors[field] = new[] { Say(c, "Use letters only in the name.", "Usa solo letras en el nombre.") };
                    }
                }
                // Each sign-up step sends the fields of the other steps empty: those are not checked.
                if (S(b, "Zip") is string zip && zip != "" && !Regex.IsMatch(zip, @"^\d{5}$"))
                {
                    errors["zip"] = new[] { BadZip(c) };
                }
                return errors.Count > 0 ? Results.Json(new { message = "Validation errors", errors }, statusCode: 400) : J(new { validationsOk = true });
            });

            app.MapPost("/user/api/registration/init", async (HttpContext c) =>
            {
                var b = await Body(c);
                var email = S(b, "Email")?.Trim() ?? "";
                if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                {
                    return Error("email", "InvalidEmail");
                }
                if (store.Users.ContainsKey(email))
                {
                    return Error("email", Say(c, "This e-mail is already registered.", "Este correo ya está registrado."));
                }
                if (!Regex.IsMatch(S(b, "Password") ?? "", S(store.Seed.PasswordRequirements, "passwordRegEx")))
                {
                    return Error("password", BadPassword(c));
                }
                return J(new { transactionId = store.SendCode("register", email, b), sendCodeTo = email });
            });

            app.MapPost("/user/api/registration", async (HttpContext c) =>
            {
                var b = await Body(c);
                var p = store.TakeCode(S(b, "TransactionId"), S(b, "VerificationCode"), "register");
                if (p == null)
                {
                    return Error("verificationCode", BadCode(c));
                }
                var u = new User { Email = p.Email, Password = S(p.Data, "Password"), SenderId = store.NextId() };
                SetProfile(u, p.Data, ("firstName", "FirstName"), ("last1", "Last1"), ("last2", "Last2"), ("address", "Address"), ("country", "Country"), ("state", "State"), ("city", "City"), ("zip", "ZipCode"), ("phone", "CellPhone"));
                u.Profile["defaultLanguageId"] = Is(c.Request.Headers["LanguageId"], "1") ? 1 : 2;
                u.TrustedDevices.Add(S(b, "DeviceId") ?? "");
                store.Users[u.Email] = u;
                return J(new { accessToken = store.NewToken(u) });
            });

            app.MapPost("/user/api/auth/login", async (HttpContext c) =>
            {
                var b = await Body(c);
                if (!store.Users.TryGetValue(S(b, "Username")?.Trim() ?? "", out var u) || u.Password != S(b, "Password"))
                {
                    return Error("password", "InvalidCredentials");
                }
                var profile = new { webAgentUserId = u.SenderId.ToString() };
                return u.TrustedDevices.Contains(S(b, "DeviceId") ?? "")
                    ? J(new { token = store.NewToken(u), transactionId = Guid.Empty, userProfile = profile })
                    : J(new { token = "", transactionId = store.SendCode("login", u.Email), userProfile = profile });
            });

            app.MapPost("/user/api/auth/validatetwofactor", async (HttpContext c) =>
            {
                var b = await Body(c);
                var p = store.TakeCode(S(b, "TransactionId"), S(b, "VerificationCode"), "login");
                if (p == null || !store.Users.TryGetValue(p.Email, out var u))
                {
                    return Error("verificationCode", BadCode(c));
                }
                if (Is(S(b, "IsTrustedDevice"), "true"))
                {
                    u.TrustedDevices.Add(S(b, "DeviceId") ?? "");
                }
                return J(new { token = store.NewToken(u), userProfile = new { webAgentUserId = u.SenderId.ToString() } });
            });

            app.MapPost("/user/api/password/forgot", async (HttpContext c) =>
            {
                var b = await Body(c);
                var email = S(b, "Email")?.Trim() ?? "";
                return store.Users.ContainsKey(email) ? J(new { transactionId = store.SendCode("reset", email) }) : Error("email", "EmailNotRegistered");
            });

            app.MapPost("/user/api/password/validatepasswordcode", async (HttpContext c) =>
            {
                var b = await Body(c);
                var p = store.TakeCode(S(b, "TransactionId"), S(b, "VerificationCode"), "reset");
                if (p == null)
                {
                    return Error("verificationCode", BadCode(c));
                }
                var transactionId = Guid.NewGuid().ToString();
                store.Codes[transactionId] = new Pending { Purpose = "newpassword", Email = p.Email };
                return J(new { transactionId });
            });

            app.MapPost("/user/api/password/reset", async (HttpContext c) =>
            {
                var b = await Body(c);
                var id = S(b, "TransactionId") ?? "";
                if (!store.Codes.TryGetValue(id, out var p) || p.Purpose != "newpassword" || !store.Users.TryGetValue(p.Email, out var u))
                {
                    return Error("transactionId", "InvalidTransactionId");
                }
                if (!Regex.IsMatch(S(b, "NewPassword") ?? "", S(store.Seed.PasswordRequirements, "passwordRegEx")))
                {
                    return Error("newPassword", BadPassword(c));
                }
                store.Codes.Remove(id);
                u.Password = S(b, "NewPassword");
                if (Is(S(b, "IsTrustedDevice"), "true"))
                {
                    u.TrustedDevices.Add(S(b, "DeviceId") ?? "");
                }
                return J(new { accessToken = store.NewToken(u) });
            });

            auth.MapPost("/user/api/verificationcode/send", (HttpContext c) =>
                J(new { transactionId = store.SendCode("profile", U(c).Email), sendCodeTo = U(c).Email }));

            // Not behind the token check: the app resends while logged out (sign-in, reset), keyed by the transaction id.
            app.MapPost("/user/api/verificationcode/resend", async (HttpContext c) =>
            {
                var b = await Body(c);
                var id = S(b, "txId") ?? S(b, "TransactionId") ?? "";
                if (!store.Codes.TryGetValue(id, out var p) || p.Code == null)
                {
                    return Error("transactionId", "InvalidTransactionId");
                }
                store.Codes.Remove(id);
                return J(new { newTransactionId = store.SendCode(p.Purpose, p.Email, p.Data), sentCodeTo = p.Email });
            });

            auth.MapPatch("/user/api/allownotifications", async (HttpContext c) =>
            {
                var b = await Body(c);
                U(c).AllowNotifications = Is(S(b, "AllowNotifications"), "true");
                return J(new { result = true });
            });

            auth.MapDelete("/user/api/user", (HttpContext c) =>
            {
                var u = U(c);
                store.Users.Remove(u.Email);
                foreach (var t in store.Tokens.Where(t => t.Value == u.Email).Select(t => t.Key).ToList())
                {
                    store.Tokens.Remove(t);
                }
                return J(new { result = true });
            });
        }

        #endregion

        #region Configuration, media, notifications, payers, payments

        private static void MapReference(WebApplication app, RouteGroupBuilder auth, Store store)
        {
            var seed = store.Seed;
            app.MapGet("/configuration/api/config/countries", () =>
                J(new { countryResponse = seed.Countries.Select(c => new { id = c.Id, code = c.Id, description = c.Description }) }));
            app.MapGet("/configuration/api/config/states", (HttpContext c) =>
                J((object)store.CountryOf(Q(c, "CountryAbbr"))?.States.Select(s => new { id = s.Id, name = s.Name, abbr = s.Abbr }) ?? Array.Empty<object>()));
            app.MapGet("/configuration/api/config/cities", (HttpContext c) =>
                J((object)store.CountryOf(Q(c, "CountryAbbr"))?.States.Where(s => Is(s.Name, Q(c, "State")) || Is(s.Abbr, Q(c, "State")) || Is(s.Id.ToString(), Q(c, "State")))
                    .SelectMany(s => s.Cities).Select(n => new { name = n }) ?? Array.Empty<object>()));
            app.MapGet("/configuration/api/configValue", (HttpContext c) =>
                J(new { key = Q(c, "Key"), value = S(seed.ConfigValues, Q(c, "Key")) }));
            app.MapGet("/configuration/api/appVersion", (HttpContext c) =>
            {
                var v = (JsonObject)seed.AppVersion.DeepClone();
                if (string.IsNullOrEmpty(S(v, "lastVersion")))
                {
                    v["lastVersion"] = Q(c, "Version");
                }
                return J(v);
            });

            string Flag(string abbr) => store.CountryOf(abbr)?.Currencies.First().FlagUrl ?? "";
            app.MapGet("/media/api/country", (HttpContext c) => Results.Text(Flag(Q(c, "CountryAbbr"))));
            app.MapPost("/media/api/country", (HttpContext c) => Results.Text(Flag(Q(c, "CountryAbbr"))));
            app.MapGet("/media/api/promotionBanner", () => J(seed.Banner));
            app.MapGet("/media/api/Recipient", (HttpContext c) =>
                J(new { recipients = c.Request.Query["RecipientIds"].Select(id => new { recipientId = id, imageUrl = "https://media.moneysend.example/recipients/default.png" }) }));
            app.MapPost("/media/api/Recipient", () => Results.Text("https://media.moneysend.example/recipients/default.png"));

            app.MapGet("/senders/api/additionalinfo/incometypes", () => J(seed.IncomeTypes));
            app.MapGet("/senders/api/additionalinfo/idtypes", () => J(new { idTypes = seed.IdTypes }));
            app.MapGet("/senders/api/additionalinfo/transferpurpose", () => J(seed.Purposes));
            app.MapGet("/senders/api/additionalinfo/sourceoffounds", () => J(seed.SourcesOfFunds));
            app.MapGet("/senders/api/additionalinfo/occupation", () => J(seed.Occupations));

            app.MapPost("/notifications/api/devices", (HttpContext c) =>
            {
                store.Devices[Q(c, "DeviceId")] = Q(c, "Handle");
                Console.WriteLine($"device {Q(c, "DeviceId")} registered for push: {Q(c, "Handle")}");
                return J(new { success = true });
            });
            app.MapPost("/notifications/api/notifications", (HttpContext c) =>
            {
                store.Notifications.Add($"{Q(c, "DeviceId")}: {Q(c, "MessageTitle")} - {Q(c, "MessageBody")}");
                Console.WriteLine($"push notification to {Q(c, "DeviceId")}: {Q(c, "MessageTitle")} - {Q(c, "MessageBody")}");
                return J(new { status = true, message = "Sent" });
            });

            IEnumerable<Payer> PayersIn(HttpContext c) => seed.Payers.Where(p => Is(p.Country, Q(c, "DestCountryAbbr")));
            double Rate(HttpContext c, string payer) =>
                store.Price(Q(c, "DestCountryAbbr"), Q(c, "DestCurrency"), PrepOf(store, Q(c, "PreparationId"))?.StyleId ?? 1, payer, null, 1, null, null)?.Rate ?? 0;

            auth.MapGet("/payers/api/cities", (HttpContext c) =>
            {
                var cities = (store.CountryOf(Q(c, "DestCountryAbbr"))?.States ?? new List<State>()).SelectMany(s => s.Cities.Select(n => new { city = n, stateName = s.Name }))
                    .Where(x => x.city.Contains(Q(c, "DestCity").Trim(), StringComparison.OrdinalIgnoreCase)).OrderBy(x => x.city);
                return J(Page(cities, QI(c, "PageSize", 5), QI(c, "PageIndex", 1)));
            });
            auth.MapGet("/payers/api/payers", (HttpContext c) =>
            {
                var home = Is(Q(c, "DeliveryType"), "D");
                return J(PayersIn(c).Where(p => p.Cash && (!home || p.HomeDelivery)).Select(p =>
                {
                    var branches = seed.Branches.Where(b => b.PayerCode == p.PayerCode && Is(b.City, Q(c, "DestCity"))).ToList();
                    return new
                    {
                        isAvailable = branches.Count > 0 || home ? 1 : 0,
                        payerCode = p.PayerCode,
                        payerId = p.PayerId,
                        payerName = p.PayerName,
                        mustSelectBranch = branches.Count > 1 && !home ? 1 : 0,
                        branchCount = branches.Count,
                        homeDeliveryAvailable = p.HomeDelivery ? 1 : 0,
                        fxRate = Rate(c, p.PayerCode),
                        fxGroupType = p.FxGroupName == "BETTER RATE",
                        fxGroupName = p.FxGroupName,
                        logoUrl = p.LogoUrl,
                        defaultBranchId = branches.Select(b => b.BranchId).FirstOrDefault()
                    };
                }));
            });
            auth.MapGet("/payers/api/payers/branches", (HttpContext c) =>
                J(Page(seed.Branches.Where(b => Is(b.PayerCode, Q(c, "AgPayerCode")) && Is(b.City, Q(c, "DestCity"))).Select(b => new
                {
                    branchId = b.BranchId,
                    brPlaceName = b.BrPlaceName,
                    brAddress = b.BrAddress,
                    monFriHours = b.MonFriHours,
                    satHours = b.SatHours,
                    sunHours = b.SunHours
                }), QI(c, "PageSize", 5), QI(c, "PageIndex", 1))));
            auth.MapGet("/payers/api/banks", (HttpContext c) =>
            {
                var english = Is(c.Request.Headers["LanguageId"], "1");
                return J(Page(PayersIn(c).Where(p => p.Bank).Select(p => new
                {
                    agPayerCode = p.PayerCode,
                    agPayerId = p.PayerId,
                    agPayerName = p.PayerName,
                    bankID = p.PayerId,
                    bankName = p.PayerName,
                    depositInHq = true,
                    depositNeedAccountType = true,
                    depositNeedCPF = false,
                    depositNeedBranchCode = false,
                    branchId = seed.Branches.Where(b => b.PayerCode == p.PayerCode).Select(b => b.BranchId).FirstOrDefault(),
                    destState = "",
                    destCity = "",
                    exRate = Rate(c, p.PayerCode),
                    depositNeedRcvId = p.NeedRcvId,
                    logoUrl = p.LogoUrl,
                    fxGroupType = p.FxGroupName == "BETTER RATE",
                    fxGroupName = p.FxGroupName,
                    accountTypes = seed.AccountTypes.Select(a => new { id = a.Id, name = english ? a.Name : a.Es })
                }), QI(c, "PageSize", 5), QI(c, "PageIndex", 1)));
            });

            auth.MapPost("/payments/api/authorization", async (HttpContext c) =>
            {
                store.Authorizations.Add(await Body(c));
                return J(new { paymentAuthorizationId = store.NextId() });
            });
            auth.MapGet("/payments/api/signature", (HttpContext c) =>
            {
                using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("stand-in-secret"));
                var text = $"host: processor\n(request-target): {Q(c, "RequestType").ToLowerInvariant()} {Q(c, "Url")}\ndigest: {Q(c, "Digest")}";
                return J(new { signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))) });
            });
            auth.MapPost("/payments/api/payment", async (HttpContext c) =>
            {
                var b = await Body(c);
                var t = U(c).Transfers.FirstOrDefault(x => Is(x.Prep.Id, S(b, "preparationId")) || Is(x.Prep.TransactionId, S(b, "transactionId")));
                if (t == null)
                {
                    return Error("transactionId", "TransactionNotFound");
                }
                t.Paid = true;
                return J(new { status = "Approved" });
            });
        }

        #endregion

        #region Pricing

        private static void MapPricing(WebApplication app, RouteGroupBuilder auth, Store store)
        {
            var seed = store.Seed;
            app.MapGet("/pricing/api/bestrates", () =>
                J(seed.Countries.Where(c => c.Id != "USA").SelectMany(c => c.Currencies.Select(cur =>
                {
                    var best = seed.Payers.Where(p => p.Country == c.Id).OrderByDescending(p => p.RateBonus).FirstOrDefault();
                    return new
                    {
                        oriCountryAbbr = "USA",
                        oriCurrency = "USD",
                        oriCurrencyLogoUrl = store.CountryOf("USA").Currencies[0].FlagUrl,
                        destCountryAbbr = c.Id,
                        destCurrency = cur.Code,
                        destCurrencyLogoUrl = cur.FlagUrl,
                        fxRate = store.Price(c.Id, cur.Code, 1, best?.PayerCode, null, 1, null, null).Rate,
                        payerCodeId = best?.PayerId ?? 0
                    };
                }))));

            app.MapGet("/pricing/api/location", (HttpContext c) =>
            {
                var state = QD(c, "Latitude") is double lat && QD(c, "Longitude") is double lon ? store.UsStateAt(lat, lon) : null;
                if (state == null)
                {
                    return Error("location", "OutsideUS");
                }
                var hash = Guid.NewGuid().ToString("N");
                store.LocationHashes[hash] = state.Abbr;
                return J(new { hash, state = state.Abbr, isInUS = true });
            });

            IResult Start(string state)
            {
                var p = new Prep { Id = Guid.NewGuid().ToString(), TransactionId = Guid.NewGuid().ToString(), OriState = state };
                store.Preps[p.Id] = p;
                return J(new { preparationId = p.Id, transactionId = p.TransactionId, origStateAbbr = state, origCountryAbbr = "USA" });
            }
            // Without a hash the caller is placed where a device was last located (the stand-in has no IP lookup).
            app.MapGet("/pricing/api/startpreparation", (HttpContext c) =>
                store.LocationHashes.TryGetValue(Q(c, "hash"), out var state) || Q(c, "hash") == "" && (state = store.LocationHashes.Values.LastOrDefault()) != null ? Start(state) : Error("location", "OutsideUS"));
            app.MapGet("/pricing/api/startpreparation/getpreparationidwithip", (HttpContext c) => Error("ipAddress", "LocationNotFound"));

            app.MapGet("/pricing/api/deliverymethodstyleoptions", () => J(new
            {
                styleOptionList = seed.Styles.Select(s => new { styleId = s.StyleId, styleName = s.StyleName, paymentMethodTxt = s.PaymentMethodTxt, deliveryTxt = s.DeliveryTxt, isAvailable = s.IsAvailable, isDefault = s.IsDefault }),
                deliveryMethodsList = seed.DeliveryMethods
            }));

            app.MapGet("/pricing/api/countries", () =>
                J(seed.Countries.Where(c => c.Id != "USA").Select(c => new { id = c.Id, code = c.Id, description = c.Description, currencies = c.Currencies.Select(x => new { code = x.Code, flagUrl = x.FlagUrl }) })));
            app.MapGet("/pricing/api/states", (HttpContext c) =>
                J((object)store.CountryOf(Q(c, "CountryAbbr"))?.States.Select(s => new { code = s.Abbr, description = s.Name }) ?? Array.Empty<object>()));

            app.MapGet("/pricing/api/feesrates", (HttpContext c) =>
            {
                var prep = PrepOf(store, Q(c, "PreparationId"));
                int.TryParse(Q(c, "StyleId"), out var styleId);
                int? method = int.TryParse(Q(c, "SenderPaymentMethodId"), out var m) ? m : null;
                var ori = QD(c, "OriAmount");
                var q = store.Price(Q(c, "DestCountryAbbr"), Q(c, "DestCurrency"), styleId, Q(c, "AgPayerCode"), method, ori, ori.HasValue ? null : QD(c, "DestAmount") ?? 1, prep?.PromoCode);
                if (q == null)
                {
                    return Error("destCurrency", "CorridorNotAvailable");
                }
                if (prep != null)
                {
                    prep.DestCountry = Q(c, "DestCountryAbbr").ToUpperInvariant();
                    prep.DestCurrency = Q(c, "DestCurrency").ToUpperInvariant();
                    prep.StyleId = styleId;
                    prep.TranTypeId = int.TryParse(Q(c, "TranTypeId"), out var t) ? t : 1;
                    prep.DeliveryType = Q(c, "DeliveryType");
                    prep.Quote = q;
                }
                var country = store.CountryOf(Q(c, "DestCountryAbbr"));
                return J(new
                {
                    rate = q.Rate,
                    origAmount = q.OriAmount,
                    destAmount = q.DestAmount,
                    feeAmount = q.Fee,
                    totalAmount = q.Total,
                    fxDisclaimer = Is(c.Request.Headers["LanguageId"], "1") ? "Exchange rate may change until the transfer is sent." : "El tipo de cambio puede variar hasta que se envíe la transferencia.",
                    paymentMethods = seed.Styles.SelectMany(s => seed.PaymentMethods.Select((pm, i) => new
                    {
                        styleId = s.StyleId,
                        senderPaymentMethodId = pm.SenderPaymentMethodId,
                        senderPaymentMethodName = pm.PaymentMethodDescription,
                        isAvailable = pm.Styles.Contains(s.StyleId),
                        senderPaymentMethodOrder = i + 1,
                        feeAmount = Math.Round(country.Fee + s.Fee + pm.Fee, 2)
                    }))
                });
            });

            auth.MapPost("/pricing/api/promocode", async (HttpContext c) =>
            {
                var b = await Body(c);
                var prep = PrepOf(store, S(b, "preparationId"));
                var code = S(b, "promoCode") ?? "";
                var promo = seed.PromoCodes.FirstOrDefault(p => Is(p.Code, code));
                if (prep?.Quote == null)
                {
                    return Error("preparationId", "PreparationNotFound");
                }
                if (code != "" && promo == null)
                {
                    return Error("promoCode", Say(c, "The promo code is not valid.", "El código promocional no es válido."));
                }
                prep.PromoCode = promo?.Code;
                var q = prep.Quote = store.Price(prep.DestCountry, prep.DestCurrency, prep.StyleId, prep.PayerCode, prep.PaymentMethodId == null ? null : U(c).PaymentMethods.FirstOrDefault(m => m.Id == prep.PaymentMethodId)?.SenderPaymentMethodId, prep.Quote.OriAmount, null, prep.PromoCode);
                return J(new { oriAmount = q.OriAmount, stateTax = 0, fxdif = promo?.RateBonus ?? 0, feeAmount = q.Fee, discountAmount = q.Discount, destAmount = q.DestAmount, fxamount = q.Rate });
            });
        }

        #endregion

        #region Recipients

        private static void MapRecipients(RouteGroupBuilder auth, Store store)
        {
            Recipient Find(HttpContext c, string id) => U(c).Recipients.FirstOrDefault(r => r.RecipientId.ToString() == id);

            auth.MapGet("/recipient/api/recipients", (HttpContext c) =>
                J(Page(U(c).Recipients.Select(RecipientOf), QI(c, "PageSize", 100), QI(c, "PageNumber", 1))));
            auth.MapGet("/recipient/api/recipients/details", (HttpContext c) =>
                Find(c, Q(c, "RecipientId")) is Recipient r ? J(RecipientOf(r)) : Error("recipientId", "RecipientNotFound"));

            auth.MapPost("/recipient/api/recipients", async (HttpContext c) =>
            {
                var r = new Recipient { RecipientId = store.NextId() };
                SetRecipient(r, await Body(c));
                if (r.FullName == "")
                {
                    return Error("fullName", Say(c, "Enter the recipient's name.", "Ingresa el nombre del destinatario."));
                }
                U(c).Recipients.Add(r);
                return J(new { result = true, recipientId = r.RecipientId });
            });
            async Task<IResult> Update(HttpContext c, string id)
            {
                var b = await Body(c);
                if (Find(c, id ?? S(b, "RecipientId")) is not Recipient r)
                {
                    return Error("recipientId", "RecipientNotFound");
                }
                SetRecipient(r, b);
                return J(new { result = true, recipientId = r.RecipientId });
            }
            auth.MapPatch("/recipient/api/recipients", async (HttpContext c) =>
            {
                return await Update(c, null);
            });
            auth.MapPatch("/recipient/api/recipients/{id}/name", (HttpContext c, string id) => Update(c, id));
            auth.MapDelete("/recipient/api/recipients/delete", async (HttpContext c) =>
            {
                var r = Find(c, S(await Body(c), "RecipientId"));
                return r != null && U(c).Recipients.Remove(r) ? J(new { result = true }) : Error("recipientId", "RecipientNotFound");
            });

            auth.MapGet("/recipient/api/recipients/notify", (HttpContext c) =>
            {
                var t = U(c).Transfers.FirstOrDefault(x => x.Pin == Q(c, "PinNumber"));
                if (t == null)
                {
                    return Error("pinNumber", "TransferNotFound");
                }
                var amount = $"{t.Prep.Quote.DestAmount.ToString("N2", CultureInfo.InvariantCulture)} {t.Prep.DestCurrency}";
                return J(new
                {
                    notice = Is(Q(c, "RecipientLanguageId"), "1")
                        ? $"Hello {t.Recipient.FullName}, {ProfileOf(U(c))["fullName"]} sent you {amount} through {t.PayerName}. PIN: {t.Pin}."
                        : $"Hola {t.Recipient.FullName}, {ProfileOf(U(c))["fullName"]} te envio {amount} por medio de {t.PayerName}. PIN: {t.Pin}."
                });
            });

            auth.MapGet("/recipient/api/recipients/bankAccount", (HttpContext c) =>
                J((object)Find(c, Q(c, "RecipientId"))?.BankAccounts.Select(a => new
                {
                    accountId = a.AccountId,
                    accountNumber = a.AccountNumber,
                    accountType = store.Seed.AccountTypes.FirstOrDefault(t => t.Id == a.AccountTypeId)?.Name ?? "",
                    branchCode = a.BranchCode,
                    country = a.Country,
                    name = a.BankName,
                    payerCode = a.PayerCode,
                    recipientId = Q(c, "RecipientId"),
                    logoUrl = a.LogoUrl
                }) ?? Array.Empty<object>()));
            auth.MapPost("/recipient/api/recipients/bankAccount", async (HttpContext c) =>
            {
                var b = await Body(c);
                var r = Find(c, S(b, "RecipientId"));
                var payer = store.PayerOf(S(b, "PayerCode"));
                var number = S(b, "BankAccount")?.Trim() ?? "";
                if (r == null || payer == null)
                {
                    return Error(r == null ? "recipientId" : "payerCode", "NotFound");
                }
                if (!Regex.IsMatch(number, @"^\d{6,20}$"))
                {
                    return Error("bankAccount", Say(c, "Enter an account number of 6 to 20 digits.", "Ingresa un número de cuenta de 6 a 20 dígitos."));
                }
                var a = new BankAccount
                {
                    AccountId = store.NextId(),
                    AccountNumber = number,
                    AccountTypeId = int.TryParse(S(b, "AccountTypeId"), out var t) ? t : 1,
                    PayerCode = payer.PayerCode,
                    BankName = S(b, "BankName") ?? payer.PayerName,
                    BranchCode = S(b, "BranchId") ?? "",
                    Country = S(b, "BankCountry") ?? payer.Country,
                    LogoUrl = payer.LogoUrl
                };
                r.BankAccounts.Add(a);
                return J(new { receiverBankAccountId = a.AccountId });
            });
            auth.MapPatch("/recipient/api/recipients/bankAccount", async (HttpContext c) =>
            {
                var b = await Body(c);
                if (Find(c, S(b, "RecipientId")) is not Recipient r)
                {
                    return Error("recipientId", "RecipientNotFound");
                }
                r.Fields["IdType"] = S(b, "DocumentTypeId");
                r.Fields["IdNumber"] = S(b, "DocumentNumber");
                return J(new { result = true });
            });

            auth.MapGet("/recipient/api/recipients/requiredfields", (HttpContext c) =>
            {
                if (Find(c, Q(c, "RecipientId")) is not Recipient r)
                {
                    return Error("recipientId", "RecipientNotFound");
                }
                int.TryParse(r.F("IdType"), out var idType);
                return J(new
                {
                    cpfRequired = false,
                    recipientIdentificationRequired = store.PayerOf(Q(c, "PayerCode"))?.NeedRcvId == true && r.F("IdNumber") == "",
                    mandatoryFields = store.Seed.MandatoryFields.Select(n => new { name = n }),
                    identificationTypes = store.Seed.RecipientIdTypes,
                    recipientDetails = new { cpf = r.F("Cpf"), idType, idNumber = r.F("IdNumber"), phone = r.F("Phone"), address = r.F("Address"), state = r.F("State"), city = r.F("City"), zipCode = r.F("Zip"), fullName = r.FullName }
                });
            });
        }

        #endregion

        #region Senders

        private static void MapSenders(RouteGroupBuilder auth, Store store)
        {
            var seed = store.Seed;
            auth.MapGet("/senders/api/profile", (HttpContext c) => J(ProfileOf(U(c))));
            auth.MapPatch("/senders/api/profile", async (HttpContext c) =>
            {
                var b = await Body(c);
                var u = U(c);
                if (S(b, "VerificationCode") != null && store.TakeCode(S(b, "transactionId"), S(b, "VerificationCode"), "profile") == null)
                {
                    return Error("verificationCode", BadCode(c));
                }
                if (S(b, "Zip") is string zip && zip != "" && !Regex.IsMatch(zip, @"^\d{5}$"))
                {
                    return Error("zip", BadZip(c));
                }
                SetProfile(u, b, ProfileKeys);
                return J(ProfileOf(u));
            });

            auth.MapGet("/senders/api/profile/paymentmethods", (HttpContext c) =>
                J(U(c).PaymentMethods.Select(m => new { userPaymentMethodInfoId = m.Id, description = m.Description, cardTypeCode = m.CardTypeCode, fourDigits = m.FourDigits, isAvailable = true, senderPaymentMethodId = m.SenderPaymentMethodId })));
            auth.MapDelete("/senders/api/paymentmethod", (HttpContext c) =>
                J(U(c).PaymentMethods.RemoveAll(m => m.Id.ToString() == Q(c, "UserPaymentMethodInfoId")) > 0));
            auth.MapGet("/senders/api/paymentmethod", (HttpContext c) =>
            {
                var prep = PrepOf(store, Q(c, "PreparationId"));
                var baseFee = (store.CountryOf(prep?.DestCountry)?.Fee ?? 0) + (seed.Styles.FirstOrDefault(s => s.StyleId == prep?.StyleId)?.Fee ?? 0);
                object Option(PayType t, string digits) => new
                {
                    paymentMethodDescription = t.PaymentMethodDescription,
                    fourDigits = digits,
                    feeAmount = Math.Round(baseFee + t.Fee, 2),
                    deliveryTime = t.DeliveryTime,
                    senderPaymentMethodId = t.SenderPaymentMethodId,
                    isAvailable = prep == null || t.Styles.Contains(prep.StyleId)
                };
                return J(new
                {
                    newPaymentMethodOptions = seed.PaymentMethods.Select(t => Option(t, "")),
                    senderPaymentMethods = U(c).PaymentMethods.Select(m => Option(seed.PaymentMethods.First(t => t.SenderPaymentMethodId == m.SenderPaymentMethodId), m.FourDigits))
                });
            });
            auth.MapPost("/senders/api/paymentmethod", async (HttpContext c) =>
            {
                var b = await Body(c);
                var u = U(c);
                int.TryParse(S(b, "SenderPaymentMethodId"), out var type);
                var payType = seed.PaymentMethods.FirstOrDefault(t => t.SenderPaymentMethodId == type);
                var card = type == 3 || type == 4;
                var digits = card ? S(b, "LastFourOfCard") ?? "" : S(b, "AccountNumber") ?? "";
                digits = digits.Length > 4 ? digits[^4..] : digits;
                if (payType == null)
                {
                    return Error("senderPaymentMethodId", "PaymentMethodNotAvailable");
                }
                if (!Regex.IsMatch(digits, @"^\d{4}$"))
                {
                    return Error(card ? "lastFourOfCard" : "accountNumber", Say(c, "Enter the card or account number.", "Ingresa el número de la tarjeta o de la cuenta."));
                }
                if (!card && !Regex.IsMatch(S(b, "AbaCode") ?? "", @"^\d{9}$"))
                {
                    return Error("abaCode", Say(c, "Enter the 9-digit routing number.", "Ingresa el número de ruta de 9 dígitos."));
                }
                if (u.PaymentMethods.Any(m => m.SenderPaymentMethodId == type && m.FourDigits == digits))
                {
                    return Error(card ? "lastFourOfCard" : "accountNumber", card ? "DuplicatedCardENG" : "DuplicatedAccount");
                }
                var m = new PaymentMethod
                {
                    Id = store.NextId(),
                    SenderPaymentMethodId = type,
                    FourDigits = digits,
                    CardTypeCode = card ? S(b, "CardTypeCode") ?? "" : "",
                    Description = $"{payType.PaymentMethodDescription} ****{digits}",
                    Input = b
                };
                u.PaymentMethods.Add(m);
                return J(new { userPaymentMethodInfoId = m.Id });
            });

            auth.MapPost("/senders/api/uploadsecureimage", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                if (form.Files.Count == 0 || form.Files[0].Length == 0)
                {
                    return Error("file", Say(c, "Choose a photo.", "Elige una foto."));
                }
                var id = Guid.NewGuid().ToString();
                U(c).Images.Add(id);
                return J(id);
            });
            auth.MapPost("/senders/api/additionalinfo", async (HttpContext c) =>
            {
                var b = await Body(c);
                if (Is(S(b, "IdIsAvailable"), "true") && string.IsNullOrWhiteSpace(S(b, "IdNumber")))
                {
                    return Error("idNumber", Say(c, "Enter the ID number.", "Ingresa el número de identificación."));
                }
                U(c).Documents.Add(b);
                return J(new { compSenderIdRecordId = Is(S(b, "IdIsAvailable"), "false") ? 0 : store.NextId() });
            });
            auth.MapGet("/senders/api/additionalinfo/receiverrelationship", () => J(seed.Relations));

            auth.MapGet("/senders/api/transaction", (HttpContext c) =>
            {
                var from = DateTime.TryParse(Q(c, "From"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var f) ? f.Date : DateTime.MinValue;
                var to = DateTime.TryParse(Q(c, "To"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) ? t.Date.AddDays(1) : DateTime.MaxValue;
                var english = Is(c.Request.Headers["LanguageId"], "1");
                var list = U(c).Transfers.Where(x => x.Date >= from && x.Date < to && (Q(c, "RecipientId") == "" || x.Recipient.RecipientId.ToString() == Q(c, "RecipientId")))
                    .OrderByDescending(x => x.Date).Select(x => new
                    {
                        control = x.Prep.Created.ToUnixTimeSeconds() % 1000000,
                        webAgentUserId = U(c).SenderId,
                        pinNumber = x.Pin,
                        wireDate = x.Date,
                        recipientName = x.Recipient.FullName,
                        recipientId = x.Recipient.RecipientId,
                        oriCurrency = "USD",
                        oriAmount = x.Prep.Quote.OriAmount,
                        destCurrency = x.Prep.DestCurrency,
                        destAmount = x.Prep.Quote.DestAmount,
                        wireTotalAmount = x.Prep.Quote.Total,
                        payerName = x.PayerName,
                        webAgentStatus = x.Paid ? 2 : 1,
                        webAgentWireStatusName = english ? (x.Paid ? "Available" : "In process") : (x.Paid ? "Disponible" : "En proceso"),
                        wireStatusDesc = english ? (x.Paid ? "Ready to be paid" : "Waiting for payment") : (x.Paid ? "Listo para pagarse" : "Esperando pago"),
                        agPayerCode = x.Prep.PayerCode,
                        style = (object)null
                    });
                return J(Page(list, QI(c, "PageSize", 10), QI(c, "PageIndex", 1)));
            });
            auth.MapGet("/senders/api/transaction/detail", (HttpContext c) =>
            {
                var u = U(c);
                var t = Is(Q(c, "LastTransaction"), "true") ? u.Transfers.LastOrDefault() : u.Transfers.FirstOrDefault(x => x.Pin == Q(c, "PinNumber"));
                return t == null ? Error("pinNumber", "TransferNotFound") : J(Detail(store, u, t, Is(c.Request.Headers["LanguageId"], "1")));
            });
            auth.MapPost("/senders/api/transaction/duplicate", async (HttpContext c) =>
            {
                var b = await Body(c);
                var t = U(c).Transfers.LastOrDefault(x => x.Recipient.RecipientId.ToString() == S(b, "_SenderReceiverId"));
                if (t == null)
                {
                    return Error("recipientId", "NoPreviousTransfer");
                }
                var p = t.Prep;
                // The new preparation takes the last transfer's corridor, delivery, amount, recipient, payer and payment.
                if (PrepOf(store, S(b, "_PreparationId")) is Prep copy && copy.Pin == null)
                {
                    (copy.DestCountry, copy.DestCurrency, copy.StyleId, copy.TranTypeId, copy.DeliveryType, copy.RecipientId) = (p.DestCountry, p.DestCurrency, p.StyleId, p.TranTypeId, p.DeliveryType, p.RecipientId);
                    (copy.PayerCode, copy.BranchId, copy.BankAccountId, copy.PaymentMethodId) = (p.PayerCode, p.BranchId, p.BankAccountId, p.PaymentMethodId);
                    copy.Quote = store.Price(p.DestCountry, p.DestCurrency, p.StyleId, p.PayerCode, null, p.Quote.OriAmount, null, null);
                }
                return J(new
                {
                    preparationId = S(b, "_PreparationId"),
                    styleId = p.StyleId,
                    tranTypeId = p.TranTypeId,
                    deliveryType = p.DeliveryType,
                    senderPaymentMethodId = U(c).PaymentMethods.FirstOrDefault(m => m.Id == p.PaymentMethodId)?.SenderPaymentMethodId ?? 0,
                    oriCurrency = "USD",
                    destCurrency = p.DestCurrency,
                    destCountryAbbr = p.DestCountry,
                    destCountry = store.CountryOf(p.DestCountry)?.Description,
                    destState = t.Recipient.F("State"),
                    destCity = t.Recipient.F("City"),
                    oriStateAbbr = p.OriState,
                    oriCountryAbbr = "USA",
                    oriAmount = p.Quote.OriAmount,
                    channelId = 17,
                    created = p.Created.UtcDateTime
                });
            });
        }

        private static object Detail(Store store, User u, Transfer t, bool english)
        {
            var p = t.Prep;
            var q = p.Quote;
            var branch = store.Seed.Branches.FirstOrDefault(b => b.BranchId == p.BranchId);
            var account = t.Recipient.BankAccounts.FirstOrDefault(a => a.AccountId == p.BankAccountId);
            var profile = ProfileOf(u);
            var style = store.Seed.Styles.FirstOrDefault(s => s.StyleId == p.StyleId) ?? store.Seed.Styles[0];
            return new
            {
                webAgentyUserLanguageId = (int)profile["defaultLanguageId"],
                messageToShow = english ? "Your transfer was received." : "Recibimos tu transferencia.",
                legalEntityName = "MoneySend",
                legalEntityAddress = "100 Example Plaza",
                leCity = "Dallas",
                leState = "TX",
                leZip = "75201",
                leCustomerPhoneNumber = "1-800-555-0100",
                pinNumber = t.Pin,
                wireDatetime = t.Date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                wireAvailableDate = t.Date.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                stateFrom = p.OriState,
                countryFrom = "USA",
                destCountry = store.CountryOf(p.DestCountry)?.Description,
                destCountryAbbreviation = p.DestCountry,
                oriAmount = q.OriAmount,
                oriCurrency = "USD",
                totalCharges = q.Fee,
                discountAmount = q.Discount,
                promoCode = p.PromoCode ?? "",
                wireStateFee = 0,
                wireTotalAmount = q.Total,
                destAmount = q.DestAmount,
                destCurrency = p.DestCurrency,
                exRateLine = $"1 USD = {q.Rate.ToString(CultureInfo.InvariantCulture)} {p.DestCurrency}",
                rcvFullName = t.Recipient.FullName,
                rcvPhone = t.Recipient.F("Phone"),
                rcvAddress = t.Recipient.F("Address"),
                rcvCity = t.Recipient.F("City"),
                rcvState = t.Recipient.F("State"),
                rcvCountry = t.Recipient.F("Country"),
                rcvZip = t.Recipient.F("Zip"),
                payerCode = p.PayerCode,
                payerName = t.PayerName,
                transactionTypeDesc = p.TranTypeId == 3 ? "Bank deposit" : "Cash pickup",
                deliveryMethod = p.TranTypeId == 3 ? "Bank deposit" : Is(p.DeliveryType, "D") ? "Home delivery" : "Cash pickup",
                branchName = branch?.BrPlaceName ?? "",
                brAddress = branch?.BrAddress ?? "",
                branchHours = branch == null ? "" : $"Mon-Fri {branch.MonFriHours}, Sat {branch.SatHours}, Sun {branch.SunHours}",
                deptBankName = account?.BankName ?? "",
                deptAccountNumber = account?.AccountNumber ?? "",
                deptAdditionalInfo = "",
                sndFullName = profile["fullName"],
                sndPhone = profile["phone"],
                sndAddress = profile["address"],
                sndCity = profile["city"],
                sndState = profile["state"],
                sndZip = profile["zip"],
                sndCountry = "USA",
                wirePoints = 0,
                wirePointsSign = 0,
                senderPaymentMethodName = t.PaymentMethod,
                sndPaymentAccountType = "",
                sndPaymentAccountNumber = "",
                wireRcptDisclaimerHTM = "",
                wireReceiptCommonDisclaimer = "",
                instructionsToReceiver = english ? "Bring an official ID and the PIN number." : "Lleva una identificación oficial y el número PIN.",
                tranTypeId = p.TranTypeId,
                deliveryMethodCode = p.DeliveryType,
                bankAccountTypeName = account == null ? "" : store.Seed.AccountTypes.FirstOrDefault(a => a.Id == account.AccountTypeId)?.Name ?? "",
                bankDeptBranchCode = account?.BranchCode ?? "",
                cpf = t.Recipient.F("Cpf"),
                agPayerRcvIdTypeRecordName = "",
                rcvIdNumber = t.Recipient.F("IdNumber"),
                webAgentWireStatus = t.Paid ? 2 : 1,
                webAgentWireStatusDesc = english ? (t.Paid ? "Available" : "In process") : (t.Paid ? "Disponible" : "En proceso"),
                receiptUrl = "",
                styleId = p.StyleId,
                style = new { styleId = style.StyleId, styleName = style.StyleName, paymentMethodTxt = style.PaymentMethodTxt, deliveryTxt = style.DeliveryTxt, styleAvailable = 1, isDefault = style.IsDefault },
                fees = (long)Math.Round(q.Fee),
                taxes = 0,
                reviewDate = "",
                payerLogoUrl = store.PayerOf(p.PayerCode)?.LogoUrl ?? ""
            };
        }

        #endregion

        #region Wire

        private static void MapWire(RouteGroupBuilder auth, Store store)
        {
            var seed = store.Seed;

            // A PATCH of one part of a preparation; apply returns the field in error, or null.
            void Patch(string route, Func<HttpContext, Prep, JsonObject, string> apply) => auth.MapPatch(route, async (HttpContext c) =>
            {
                var b = await Body(c);
                var prep = PrepOf(store, S(b, "preparationId"));
                if (prep == null)
                {
                    return Error("preparationId", "PreparationNotFound");
                }
                var error = apply(c, prep, b);
                return error == null ? J(new { result = true }) : Error(error, "NotFound");
            });
            Recipient Rec(HttpContext c, string id) => U(c).Recipients.FirstOrDefault(r => r.RecipientId.ToString() == id);

            Patch("/wire/api/recipient", (c, p, b) =>
            {
                p.RecipientId = Rec(c, S(b, "recipientId"))?.RecipientId;
                return p.RecipientId == null ? "recipientId" : null;
            });
            Patch("/wire/api/payer", (c, p, b) =>
            {
                var payer = store.PayerOf(S(b, "payerCode"));
                if (payer == null || p.DestCountry != null && !Is(payer.Country, p.DestCountry))
                {
                    return "payerCode";
                }
                if (S(b, "RecipientId") is string rid && Rec(c, rid) != null)
                {
                    p.RecipientId = long.Parse(rid);
                }
                p.PayerCode = payer.PayerCode;
                p.BranchId = int.TryParse(S(b, "BranchId"), out var br) && br > 0 ? br : null;
                p.BankAccountId = null;
                return null;
            });
            Patch("/wire/api/branch", (c, p, b) =>
            {
                var branch = seed.Branches.FirstOrDefault(x => x.BranchId.ToString() == S(b, "branchId") && x.PayerCode == p.PayerCode);
                p.BranchId = branch?.BranchId;
                return branch == null ? "branchId" : null;
            });
            Patch("/wire/api/recipientbankaccount", (c, p, b) =>
            {
                var account = U(c).Recipients.SelectMany(r => r.BankAccounts.Select(a => (r, a))).FirstOrDefault(x => x.a.AccountId.ToString() == S(b, "bankAccountId"));
                if (account.a == null)
                {
                    return "bankAccountId";
                }
                p.RecipientId = account.r.RecipientId;
                p.BankAccountId = account.a.AccountId;
                p.PayerCode = account.a.PayerCode;
                p.BranchId = int.TryParse(S(b, "BranchId"), out var br) && br > 0 ? br : null;
                return null;
            });
            Patch("/wire/api/paymentmethod", (c, p, b) =>
            {
                var m = U(c).PaymentMethods.FirstOrDefault(x => x.Id.ToString() == S(b, "userPaymentMethodInfoId"));
                p.PaymentMethodId = m?.Id;
                if (m != null && p.Quote != null)
                {
                    p.Quote = store.Price(p.DestCountry, p.DestCurrency, p.StyleId, p.PayerCode, m.SenderPaymentMethodId, p.Quote.OriAmount, null, p.PromoCode);
                }
                return m == null ? "userPaymentMethodInfoId" : null;
            });

            // integrityAndConsistency.validResult: 0 ok, 1 amount, 2 bank, 3 payer, 4 recipient, 5 payment method.
            // With this transfer, the sender's last 30 days over Limits.MonthlyAmount: accumulators 2 (over the limit);
            // over Limits.ComplianceAmount while the sender has submitted no documents: compliance 1 (ID, DOB, wire and income info).
            // The same recipient and amount sent in the last day: a potential duplicate.
            (bool Ok, object Result) Validate(Prep p, User u, bool english)
            {
                var cash = p.TranTypeId != 3;
                var code = p.Quote == null ? 1 : p.RecipientId == null ? 4 : cash && p.PayerCode == null ? 3 : !cash && p.BankAccountId == null ? 2 : p.PaymentMethodId == null ? 5 : 0;
                var messages = english
                    ? new[] { "", "Enter the amount to send.", "Choose the bank account.", "Choose where the money is picked up.", "Choose the recipient.", "Choose how you pay." }
                    : new[] { "", "Ingresa el monto a enviar.", "Elige la cuenta bancaria.", "Elige dónde se recoge el dinero.", "Elige al destinatario.", "Elige cómo pagas." };
                var recent = u.Transfers.Where(t => t.Date > DateTime.Now.AddDays(-30)).ToList();
                var sent = recent.Sum(t => t.Prep.Quote.OriAmount);
                var available = Math.Max(0, seed.Limits.MonthlyAmount - sent);
                var over = code == 0 && p.Quote.OriAmount > available;
                var needs = code == 0 && !over && sent + p.Quote.OriAmount > seed.Limits.ComplianceAmount && u.Documents.Count == 0;
                var duplicate = recent.Any(t => t.Date > DateTime.Now.AddDays(-1) && t.Recipient.RecipientId == p.RecipientId && t.Prep.Quote.OriAmount == p.Quote?.OriAmount);
                return (code == 0 && !over && !needs, new
                {
                    potentialDuplicate = duplicate,
                    duplicateError = "",
                    duplicateWire = (object)null,
                    integrityAndConsistency = new { validResult = code, errorCode = code == 0 ? "" : code.ToString(), userErrorMessage = messages[code], logErrorMessage = "", returnValue = code, pendingACH = false, pendingACHAvailableDateMsg = "", requireCVV = false },
                    accumulators = new { validResult = over ? 2 : 0, messageToShow = !over ? "" : english ? FormattableString.Invariant($"You can send up to {available:F2} USD more in 30 days.") : FormattableString.Invariant($"Puedes enviar hasta {available:F2} USD más en 30 días."), availableAmount = available },
                    compliance = new { validResult = needs ? 1 : 0, errorCode = "", userErrorMessage = "", logErrorMessage = "", stsComplianceOk = !needs, requireWireAddInfo = needs, requierePhotoID = needs, requiereSS = false, requireDOB = needs, requireNationality = false, requiereIncomeVerif = needs, payerIDRequirementMsgToShow = "", requirePhotoIdImage = false, photoIdInfo = "", photoIdRecordId = 0 },
                });
            }

            auth.MapPost("/wire/api/wire/validate", async (HttpContext c) =>
            {
                var prep = PrepOf(store, S(await Body(c), "preparationId"));
                if (prep == null)
                {
                    return Error("preparationId", "PreparationNotFound");
                }
                return J(Validate(prep, U(c), Is(c.Request.Headers["LanguageId"], "1")).Result);
            });

            auth.MapPost("/wire/api/wire", async (HttpContext c) =>
            {
                var b = await Body(c);
                var u = U(c);
                var prep = PrepOf(store, S(b, "preparationId"));
                if (prep == null)
                {
                    return Error("preparationId", "PreparationNotFound");
                }
                if (prep.Pin != null)
                {
                    return Results.Json(new { message = "TransactionId already exists", errors = new Dictionary<string, string[]> { ["transactionId"] = new[] { "TransactionId already exists" } } }, statusCode: 400);
                }
                var english = Is(c.Request.Headers["LanguageId"], "1");
                var (ok, validation) = Validate(prep, u, english);
                if (!ok)
                {
                    return Results.Json(new { pinNumber = (string)null, msgToShow = "", isHold = false, isCancel = false, validatedWireResponse = validation }, statusCode: 400);
                }
                prep.Pin = RandomNumberGenerator.GetInt32(100000000, 999999999).ToString();
                var payer = store.PayerOf(prep.PayerCode);
                var transfer = new Transfer
                {
                    Pin = prep.Pin,
                    Date = DateTime.Now,
                    Prep = prep,
                    Recipient = u.Recipients.First(r => r.RecipientId == prep.RecipientId),
                    PayerName = payer?.PayerName ?? "",
                    PaymentMethod = u.PaymentMethods.First(m => m.Id == prep.PaymentMethodId).Description,
                    Input = b
                };
                u.Transfers.Add(transfer);
                var hold = prep.Quote.OriAmount > seed.Limits.HoldAmount;
                return J(new { pinNumber = prep.Pin, msgToShow = english ? (hold ? "Your transfer is on hold for review." : "Your transfer was sent.") : (hold ? "Tu transferencia está retenida para revisión." : "Tu transferencia fue enviada."), isHold = hold, isCancel = false, deliveryDate = transfer.Date.AddDays(prep.TranTypeId == 3 ? 1 : 0) });
            });

            auth.MapGet("/wire/api/preparation", (HttpContext c) =>
            {
                var p = PrepOf(store, Q(c, "PreparationId"));
                if (p?.Quote == null)
                {
                    return Error("preparationId", "PreparationNotFound");
                }
                var q = p.Quote;
                return J(new
                {
                    preparationId = p.Id,
                    webAgentUserId = U(c).SenderId,
                    channelId = 17,
                    senderId = U(c).SenderId,
                    acumLoyaltyPoints = false,
                    agSenderCode = "",
                    oriAmount = q.OriAmount,
                    destCountry = store.CountryOf(p.DestCountry)?.Description,
                    destCountryAbbr = p.DestCountry,
                    destCurrency = p.DestCurrency,
                    fxamount = q.Rate,
                    destAmount = q.DestAmount,
                    feeAmount = Math.Round(q.Fee - q.Discount, 2),
                    stateTax = 0,
                    discountAmount = q.Discount,
                    complianceHitsFound = false,
                    created = p.Created,
                    electronic1025 = false,
                    legalEntityCode = "",
                    ipdetectedState = p.OriState,
                    wireIpaddress = "",
                    complianceGuidId = "",
                    senderPaymentMethodId = U(c).PaymentMethods.FirstOrDefault(m => m.Id == p.PaymentMethodId)?.SenderPaymentMethodId,
                    tranTypeId = p.TranTypeId,
                    deliveryType = p.DeliveryType,
                    styleId = p.StyleId,
                    oriCountryAbbr = "USA",
                    oriCurrency = "USD",
                    oriStateAbbr = p.OriState,
                    receiverBankAccountId = p.BankAccountId,
                    agPayerId = store.PayerOf(p.PayerCode)?.PayerId,
                    agPayerCode = p.PayerCode,
                    receiverId = p.RecipientId,
                    destState = p.RecipientId == null ? "" : Rec(c, p.RecipientId.ToString())?.F("State"),
                    destCity = p.RecipientId == null ? "" : Rec(c, p.RecipientId.ToString())?.F("City"),
                    promoCode = p.PromoCode,
                    branchId = p.BranchId,
                    userPaymentMethodId = p.PaymentMethodId
                });
            });

            auth.MapGet("/wire/api/wire/receipt", (HttpContext c) =>
            {
                var t = U(c).Transfers.FirstOrDefault(x => x.Pin == Q(c, "Pin"));
                if (t == null)
                {
                    return Error("pin", "TransferNotFound");
                }
                var q = t.Prep.Quote;
                var html = $"<html><body><h1>Receipt</h1><p>PIN {t.Pin}</p><p>{ProfileOf(U(c))["fullName"]} to {t.Recipient.FullName}</p>"
                    + FormattableString.Invariant($"<p>{q.OriAmount:F2} USD, fee {q.Fee - q.Discount:F2}, total {q.Total:F2}</p><p>1 USD = {q.Rate} {t.Prep.DestCurrency}</p><p>{q.DestAmount:F2} {t.Prep.DestCurrency}, {t.PayerName}</p></body></html>");
                return Results.Content(html, "text/html");
            });
        }

        #endregion

        #region Places and card processor

        private static void MapOutside(WebApplication app, Store store)
        {
            string Describe(Address a) => $"{a.StreetNumber} {a.Route}, {a.City}, {a.State}, USA";

            app.MapGet("/maps/api/place/autocomplete/json", (HttpContext c) =>
            {
                var input = Q(c, "input").Trim();
                // Matches come only from the seeded addresses, and no API key is checked, whereas
                // Google's Places service denies requests without a valid key.
                var found = input.Length < 2 ? new List<Address>() : store.Seed.Addresses.Where(a => Describe(a).Contains(input, StringComparison.OrdinalIgnoreCase)).ToList();
                return J(new
                {
                    status = found.Count > 0 ? "OK" : "ZERO_RESULTS",
                    predictions = found.Select(a => new
                    {
                        description = Describe(a),
                        place_id = a.PlaceId,
                        structured_formatting = new { main_text = $"{a.StreetNumber} {a.Route}", secondary_text = $"{a.City}, {a.State}, USA" }
                    })
                });
            });
            app.MapGet("/maps/api/place/details/json", (HttpContext c) =>
            {
                var a = store.Seed.Addresses.FirstOrDefault(x => x.PlaceId == Q(c, "place_id"));
                if (a == null)
                {
                    // A missing place_id also lands here; Google's service answers INVALID_REQUEST
                    // for that.
                    return J(new { status = "NOT_FOUND" });
                }
                object Part(string longName, string shortName, params string[] types) => new { long_name = longName, short_name = shortName, types };
                // Only the address parts are returned; Google's details also carry geometry and
                // other place fields.
                return J(new
                {
                    status = "OK",
                    result = new
                    {
                        formatted_address = $"{a.StreetNumber} {a.Route}, {a.City}, {a.State} {a.Zip}, USA",
                        place_id = a.PlaceId,
                        address_components = new[]
                        {
                            Part(a.StreetNumber, a.StreetNumber, "street_number"),
                            Part(a.Route, a.Route, "route"),
                            Part(a.City, a.City, "locality", "political"),
                            Part(a.StateName, a.State, "administrative_area_level_1", "political"),
                            Part("United States", "US", "country", "political"),
                            Part(a.Zip, a.Zip, "postal_code")
                        }
                    }
                });
            });

            app.MapPost("/pts/v2/payments", async (HttpContext c) =>
            {
                var b = await Body(c);
                var id = RandomNumberGenerator.GetInt32(100000000, 999999999).ToString() + RandomNumberGenerator.GetInt32(1000000, 9999999);
                // The card data in the body is never checked: ApproveCards alone decides, where a
                // real processor judges each card.
                if (!ApproveCards)
                {
                    return Results.Json(new { id, status = "DECLINED", errorInformation = new { reason = "PROCESSOR_DECLINED", message = "Decline - General decline of the card." } }, statusCode: 201);
                }
                return Results.Json(new
                {
                    id,
                    status = "AUTHORIZED",
                    clientReferenceInformation = new { code = b["clientReferenceInformation"]?["code"]?.ToString() },
                    processorInformation = new { approvalCode = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6") },
                    tokenInformation = new { customer = new { id = Guid.NewGuid().ToString("N").ToUpperInvariant() } }
                }, statusCode: 201);
            });
            app.MapPost("/pts/v2/payments/{id}/reversals", (string id) => ApproveCards
                ? Results.Json(new { id = id + "R", status = "REVERSED", authorizationInformation = new { approvalCode = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6") } }, statusCode: 201)
                : Results.Json(new { id = id + "R", status = "DECLINED", errorInformation = new { reason = "PROCESSOR_DECLINED", message = "Reversal declined." } }, statusCode: 201));
        }

        #endregion
    }
}
