/*
 * These tests start the app through MainActivity on a simulated phone and check what each launch
 * shows. They cover onboarding, the choice of language, the location gate, the Home tab and the
 * update prompt. A restart is a new Phone.Start on the same app data folder, so anything kept in
 * Preferences carries over to it, while statics have to be reset by hand. The update tests change
 * the backend seed's version record and always restore it in a finally block, because the seed is
 * shared with every other test.
 */
using System;
using System.IO;
using Xamarin.Essentials;
using Xunit;

namespace BeldaRo.Tests
{
    /// <summary>
    /// The app's start through MainActivity: first launch, language, location gate, Home, update prompt.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// A point the location gate accepts as inside the US, used for every restart.
        /// </summary>
        const string Dallas = "32.8746,-96.8483";

        [Fact]
        public void FirstLaunchShowsOnboardingThenHomeAndNotAgain()
        {
            var phone = Phone.Start();
            var folder = FileSystem.AppDataDirectory;
            Assert.Contains("== OnBoardingPage ==", phone.Text);
            Assert.Contains("Crea una cuenta o inicia sesión en tu cuenta", phone.Text);

            // Each SIGUIENTE moves one slide on. The last slide offers CERRAR in place of it.
            Assert.Contains("Ingresa tus datos de pago", phone.Do("tap SIGUIENTE"));
            var last = phone.Do("tap SIGUIENTE");
            Assert.Contains("Sigue el avance de tu transferencia", last);
            Assert.Contains("[CERRAR]", last);

            // The slide is kept in a static, which a new process on a phone starts at 0.
            var home = phone.Do("tap CERRAR");
            BeldaRo.AppShell.CarruselPosition = 0;
            Assert.Contains("<tab> TELBEDOR *", home);
            Assert.Contains("<tab> Transferencias", home);
            Assert.Contains("<tab> Más", home);

            // Same folder, so the stored first-launch flag skips onboarding.
            var again = Phone.Start(Dallas, folder);
            Assert.DoesNotContain("OnBoardingPage", again.Text);
            Assert.Contains("<tab> TELBEDOR *", again.Text);
        }

        [Fact]
        public void LanguageSwitchRetitlesTabsAndStaysAfterRestart()
        {
            var phone = Phone.Start();
            var folder = FileSystem.AppDataDirectory;
            // On the first screen this control switches the app to English, as the English texts
            // that follow show.
            var english = phone.Do("tap Agradecimientos");
            Assert.Contains("Create an account", english);
            Assert.Contains("[SKIP]", english);

            var home = phone.Do("tap SKIP");
            Assert.Contains("<tab> Transfers", home);
            Assert.Contains("<tab> More", home);

            // The English choice survives the restart because it is stored in the same folder.
            var restarted = Phone.Start(Dallas, folder);
            Assert.Contains("<tab> Transfers", restarted.Text);
            restarted.Do("tap Help button");
            // In English the same control reads "Acknowledgements", and tapping it switches back
            // to Spanish.
            var spanish = restarted.Do("tap Acknowledgements", "tap closeImage");
            Assert.Contains("<tab> Transferencias", spanish);
            Assert.Contains("Inicia sesión o regístrate", spanish);
        }

        [Fact]
        public void LocationGateKeepsIdsInsideUsAndStopsOutside()
        {
            // Skipping onboarding inside the US records the gate's result and creates both
            // transfer ids.
            Phone.Start().Do("tap OMITIR");
            Assert.True(Preferences.Get("IsInUS", false));
            Assert.False(string.IsNullOrEmpty(Preferences.Get("PreparationId", "")));
            Assert.False(string.IsNullOrEmpty(Preferences.Get("TransactionId", "")));

            // A point outside the US: the gate answers with an alert instead.
            var outside = Phone.Start("19.4326,-99.1332");
            Assert.Contains("== alert: Fuera de EE. UU. ==", outside.Do("tap OMITIR"));
            // The alert comes back each time a transfer feature is opened, and accepting it leaves
            // the user on Home.
            Assert.Contains("== alert: Fuera de EE. UU. ==", outside.Do("answer Aceptar", "tap Transferencias"));
            Assert.Contains("<tab> TELBEDOR *", outside.Do("answer Aceptar"));
        }

        [Fact]
        public void HomeSignedOutOffersSignInAndSeeMoreTransfers()
        {
            var phone = Phone.Start();
            // Nothing marked as an error may be printed while Home loads.
            Assert.DoesNotContain("[error]", phone.Printed("tap OMITIR"));
            Assert.Contains("[Inicia sesión o regístrate]", phone.Text);

            Assert.Contains("<tab> Transferencias *", phone.Do("tap SeeMoreTransfersButton"));
        }

        /// <summary>
        /// Starts the app again as a new process does (the update check not yet made) and
        /// returns it once the check's answer has reached the screen.
        /// </summary>
        static Phone StartChecked(string folder)
        {
            BeldaRo.App.UpdateServiceCalled = false;
            BeldaRo.Data.GlobalValues.UpdateVersionNumber = null;
            var phone = Phone.Start(Dallas, folder);
            // Polls up to 50 × 100 ms = 5 s for the background check to set the version number.
            // After that the extra pause and an empty Do redraw the screen with its answer.
            for (var i = 0; i < 50 && BeldaRo.Data.GlobalValues.UpdateVersionNumber == null; i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            System.Threading.Thread.Sleep(200);
            phone.Do("");
            return phone;
        }

        [Fact]
        public void RequiredUpdateShowsAlwaysAndUpdateOpensTheStore()
        {
            Phone.Start();
            var version = Backend.BackendServer.Store.Seed.AppVersion;
            // Any version above the app's own, marked required, must make the popup show.
            version["lastVersion"] = "9.0.0";
            version["isRequired"] = true;
            try
            {
                // A fresh folder has no stored state, so the launch behaves like a first install.
                var folder = Directory.CreateTempSubdirectory("beldaro").FullName;
                var phone = StartChecked(folder);
                Assert.Contains("== UpdateVersionPopup ==", phone.Text);
                // A required update offers no way to put it off.
                Assert.DoesNotContain("[Recordármelo más tarde]", phone.Text);

                Assert.Contains("play.google.com/store/apps/details?id=com.beldaro.app", phone.Printed("tap Actualizar"));
                Assert.Contains("== OnBoardingPage ==", phone.Text);
                // A required popup comes back on every launch, even after Actualizar was tapped.
                Assert.Contains("== UpdateVersionPopup ==", StartChecked(folder).Text);
            }
            finally
            {
                // Restores the shared seed and flag so that later tests start with no update
                // pending.
                version["lastVersion"] = "";
                version["isRequired"] = false;
                BeldaRo.Data.GlobalValues.IsUpdateAvailable = false;
            }
        }

        [Fact]
        public void OptionalUpdateShowsOncePerVersionAndLaterCloses()
        {
            Phone.Start();
            var version = Backend.BackendServer.Store.Seed.AppVersion;
            version["lastVersion"] = "2.0.0";
            try
            {
                var folder = Directory.CreateTempSubdirectory("beldaro").FullName;
                var phone = StartChecked(folder);
                Assert.Contains("== UpdateVersionPopup ==", phone.Text);
                // Putting it off closes the popup and reveals the onboarding beneath.
                Assert.Contains("== OnBoardingPage ==", phone.Do("tap Recordármelo más tarde"));
                // The pending update shows as a count of 1 on the Más tab.
                Assert.Contains("<tab> Más (1)", phone.Do("tap OMITIR"));

                // Once the user has put off a version, the same version is not offered again on
                // the next launch.
                Assert.DoesNotContain("UpdateVersionPopup", StartChecked(folder).Text);
                version["lastVersion"] = "2.1.0";
                // A newer version than the one put off brings the popup back.
                Assert.Contains("== UpdateVersionPopup ==", StartChecked(folder).Text);
            }
            finally
            {
                version["lastVersion"] = "";
                BeldaRo.Data.GlobalValues.IsUpdateAvailable = false;
            }
        }
    }
}
