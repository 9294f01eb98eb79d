using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AndroidHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BeldaRo.Tests
{
    /// <summary>
    /// The app as a person has it: the backend stand-in on a free local port, and the Android
    /// head's MainActivity started on the host stand-in with a fresh data folder.
    /// </summary>
    public sealed class Phone
    {
        static readonly Lazy<string> backendUrl = new Lazy<string>(() => Backend.BackendServer.Start("http://127.0.0.1:0").Urls.First());

        Phone(Screen screen)
        {
            Screen = screen;
        }

        public Screen Screen { get; }

        /// <summary>
        /// What the screen shows now.
        /// </summary>
        public string Text => Screen.Render();

        public static Phone Start(string location = "32.8746,-96.8483", string dataFolder = null)
        {
            // The subscriptions of an earlier launch go with its process.
            typeof(Xamarin.Forms.MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Environment.SetEnvironmentVariable("BELDARO_API_URL", backendUrl.Value);
            Environment.SetEnvironmentVariable("BELDARO_PLACES_URL", backendUrl.Value);
            Environment.SetEnvironmentVariable("BELDARO_PAYMENTS_URL", backendUrl.Value);
            Environment.SetEnvironmentVariable("BELDARO_LOCATION", location);
            Xamarin.Essentials.FileSystem.AppDataDirectory = dataFolder ?? Directory.CreateTempSubdirectory("beldaro").FullName;
            // A launch is a new process on a phone: App's database of an earlier launch is dropped.
            typeof(BeldaRo.App).GetField("transactionFlowDatabase", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // So are the shell's flags (IsLogged, ShortCut, SummaryEdit ...), which start false.
            foreach (var flag in typeof(BeldaRo.AppShell).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(bool)))
            {
                flag.SetValue(null, false);
            }
            BeldaRo.AppShell.DataInProcess = null;
            return new Phone(Screen.Launch(typeof(BeldaRo.Droid.MainActivity)));
        }

        /// <summary>
        /// The password of the accounts that <see cref="SignedIn"/> makes.
        /// </summary>
        public const string Password = "Secret123";

        /// <summary>
        /// A fresh install signed in as a new account with a full profile (Dallas, TX): the account
        /// is put in the backend stand-in, the sign-in is done in the app as a person does it
        /// (Home, e-mail, password, then the two-factor code the backend "sent").
        /// </summary>
        public static Phone SignedIn(out string email)
        {
            email = "user" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            var phone = Start();
            var store = Backend.BackendServer.Store;
            var user = new Backend.User { Email = email, Password = Password, SenderId = store.NextId() };
            user.Profile["firstName"] = "Ana";
            user.Profile["last1"] = "Lopez";
            user.Profile["address"] = "100 Main Street";
            user.Profile["country"] = "USA";
            user.Profile["state"] = "TX";
            user.Profile["city"] = "Dallas";
            user.Profile["zip"] = "75201";
            user.Profile["phone"] = "2145550100";
            store.Users[email] = user;
            phone.Do("tap OMITIR", "tap SignInOrSignUpButton", "type emailEntry " + email, "tap Siguiente", "type passwordEntry " + Password, "tap Siguiente");
            phone.Do("type codeEntry " + Code(email), "tap Siguiente");
            return phone;
        }

        /// <summary>
        /// The last verification code the backend stand-in "sent" to this e-mail.
        /// </summary>
        public static string Code(string email)
        {
            return Backend.BackendServer.Store.Codes.Values.LastOrDefault(p => p.Email == email)?.Code;
        }

        /// <summary>
        /// Runs text-screen commands and returns the lines the app printed on the host's console
        /// meanwhile ([analytics], [branch], [activity] ...).
        /// </summary>
        public string Printed(params string[] commands)
        {
            var before = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                Do(commands);
            }
            finally
            {
                Console.SetOut(before);
            }

            return printed.ToString();
        }

        /// <summary>
        /// Runs text-screen commands, one a line, and returns what the screen shows after them.
        /// </summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                Screen.Execute(command);
            }

            return Text;
        }
    }
}
