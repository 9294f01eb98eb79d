/*
 * Gives shared code Android location and settings helpers: a check of whether the GPS provider is
 * on, and two ways to send the user to system settings, either this app's details page or the
 * location source screen. Each call fetches its own system service or builds a fresh intent, so no
 * state is kept between calls.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Net;
using BeldaRo.DependencyServices;
using System;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace BeldaRo.Droid.DependencyServices
{
    public class GpsDependencyService : IGpsDependencyService
    {
        /// <summary>
        /// Supplies the package name for the package: URI that the app details screen needs.
        /// </summary>
        private static string PlatformGetPackageName()
        {
            return Xamarin.Essentials.Platform.AppContext.PackageName;
        }

        /// <summary>
        /// Find whether the gps enable on device
        /// </summary>
        public bool IsGpsEnable()
        {
            //Obtain the Location Manager from the device
            LocationManager manager = (LocationManager)Android.App.Application.Context.GetSystemService("location");
            if (manager.IsProviderEnabled(LocationManager.GpsProvider)) //check the GPS Enable
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void OpenApplicationSetting()
        {
            var i = new Intent();
            i.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");
            i.AddCategory("android.intent.category.DEFAULT");
            // The data URI takes the form package:name, which tells the settings screen which
            // app's details to show.
            i.SetData(Android.Net.Uri.Parse("package:" + PlatformGetPackageName()));        
            Forms.Context.StartActivity(new Intent(i));
        }

        /// <summary>
        /// Open the GPS setting on the User Device
        /// </summary>
        public void OpenSettings()
        {
            var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            // NewTask is required because the intent is started from the application context
            // rather than from an activity.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            try
            {
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException ex)
            {
                // If no activity handles the location settings action, the error is reported to
                // App Center and the call returns normally.
                Crashes.TrackError(ex);
            }
            
        }
    }
}
