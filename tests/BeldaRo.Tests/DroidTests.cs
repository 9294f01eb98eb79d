/*
 * Checks the Android platform services as the shared screens reach them: the location settings
 * shortcut when GPS is off, the download event logged to analytics and Branch on first reaching
 * Home, and the status bar window settings. Each test starts a fresh phone and drives it through
 * phone.Do. It reads either the returned screen, phone.Text, or with Printed the lines the run
 * prints.
 */
using Android.Graphics;
using Android.Views;
using Xunit;

namespace BeldaRo.Tests
{
    /// <summary>
    /// The Android head's services as the shared code reaches them: GPS, status bar,
    /// analytics and Branch.
    /// </summary>
    public class DroidTests
    {
        [Fact]
        public void GpsOffShowsGpsPageAndHomeBannerThatOpenLocationSettings()
        {
            // A null location starts the phone with GPS off, so both the GPS page and the Home
            // banner appear.
            var phone = Phone.Start(location: null);
            phone.Do("tap OMITIR");

            Assert.Contains("[Activar servicios de ubicación]", phone.Text);
            Assert.Contains("[activity] would open: android.settings.LOCATION_SOURCE_SETTINGS", phone.Printed("tap Activar servicios de ubicación"));
            // Skipping the GPS page leads to an out-of-country alert that must be answered before
            // Home shows.
            Assert.Contains("== alert: Fuera de EE. UU. ==", phone.Do("tap Omitir"));
            var home = phone.Do("answer Aceptar");
            Assert.Contains("Activa tus servicios de ubicación para enviar dinero.", home);
            Assert.Contains("[activity] would open: android.settings.LOCATION_SOURCE_SETTINGS", phone.Printed("tap Activa tus servicios de ubicación"));
        }

        [Fact]
        public void FirstHomeLogsDownloadToFirebaseAndBranchWithGpsOn()
        {
            var phone = Phone.Start();

            // Printed is used because these events show in the printed log, not on the screen.
            var printed = phone.Printed("tap OMITIR");
            Assert.Contains("[analytics] event Download Platform=Android", printed);
            Assert.Contains("[branch] Download Android=", printed);
            Assert.DoesNotContain("Activa tus servicios de ubicación", phone.Text);
        }

        [Fact]
        public void StatusBarFollowsOnboardingThenHome()
        {
            var phone = Phone.Start();
            // The window is taken once before skipping onboarding; the same object is read again
            // after, so its values change in place.
            var window = phone.Screen.Activity.Window;

            // During onboarding the bar is light on white; on Home it becomes layout-stable and
            // transparent.
            Assert.Equal((StatusBarVisibility)(SystemUiFlags.LightStatusBar | SystemUiFlags.LayoutFullscreen), window.DecorView.SystemUiVisibility);
            Assert.Equal(Color.ParseColor("#ffffff").Argb, window.StatusBarColor.Argb);
            Assert.Equal(WindowManagerFlags.DrawsSystemBarBackgrounds, window.Attributes.Flags);
            phone.Do("tap OMITIR");
            Assert.Equal((StatusBarVisibility)(SystemUiFlags.LayoutFullscreen | SystemUiFlags.LayoutStable), window.DecorView.SystemUiVisibility);
            Assert.Equal(Color.Transparent.Argb, window.StatusBarColor.Argb);
        }
    }
}
