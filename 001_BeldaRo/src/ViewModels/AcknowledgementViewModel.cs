/*
 * Fills and shows the list of third-party packages the app credits, and opens a package's licence
 * page in the system browser when one is picked. SetLicenceList must run before the list has
 * content; it rebuilds the entries and then replaces LicensesList with a sorted copy.
 * SelectedLicenseCommand acts on whatever SelectedLicense holds when it runs, then clears it. The
 * help and back commands are independent: one shows a popup, the other navigates up one Shell
 * level.
 */
using BeldaRo.Models;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using AppResources = BeldaRo.Localization.AppResources;

namespace BeldaRo.ViewModels
{
    public class AcknowledgementViewModel : BaseViewModel
    {
        /// <summary>
        /// All three commands are built in the constructor without a canExecute delegate, so they
        /// are always enabled.
        /// </summary>
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }

        public Command SelectedLicenseCommand { get; set; }

        /// <summary>
        /// Starts as an empty collection, so the view has a non-null list before SetLicenceList has
        /// run.
        /// </summary>
        private ObservableCollection<Licenses> licensesList = new ObservableCollection<Licenses>();
        public ObservableCollection<Licenses> LicensesList
        {
            get => licensesList;
            set
            {
                // The sort at the end of SetLicenceList assigns a new instance through this setter
                // rather than reordering the existing collection.
                SetProperty(ref licensesList, value);
            }
        }

        private Licenses selectedLicense;
        public Licenses SelectedLicense
        {
            get => selectedLicense;
            set
            {
                // SelectedLicenseCommandExecute also writes null here after handling a selection.
                SetProperty(ref selectedLicense, value);
            }
        }

        public AcknowledgementViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            SelectedLicenseCommand = new Command(() => SelectedLicenseCommandExecute());
        }

        /// <summary>
        /// Adiciona as licensas do usado na aplicação.
        /// </summary>
        internal void SetLicenceList()
        {
            // Clearing first keeps a repeated call from adding every entry twice.
            LicensesList.Clear();
            // Entries with HasInfo false carry an empty UrlInfo; they are still listed, but
            // selecting them opens nothing. Every entry shares the same localized License_Info
            // text.
            LicensesList.Add(new Licenses
            {
                Name = "Acr.UserDialogs",
                Version = "7.1.0.514",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            // HasInfo true always comes with a non-empty UrlInfo, which is the address
            // SelectedLicenseCommandExecute opens.
            LicensesList.Add(new Licenses
            {
                Name = "Branch-Xamarin-Linking-SDK",
                Version = "7.1.1",
                UrlInfo = "https://www.nuget.org/packages/Branch-Xamarin-Linking-SDK/7.1.1/license",
                HasInfo = true,
                Licence = AppResources.License_Info
            });

            LicensesList.Add(new Licenses
            {
                Name = "Global.InputForms",
                Version = "1.0.3",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "JWT",
                Version = "8.2.2",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Microsoft.AppCenter.Analytics",
                Version = "4.2.0",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Microsoft.AppCenter.Crashes",
                Version = "4.2.0",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Microsoft.AppCenter.Distribute",
                Version = "4.2.0",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Newtonsoft.Json",
                Version = "13.0.1",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Refit",
                Version = "6.0.38",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "RestSharp",
                Version = "106.12.0",
                UrlInfo = "https://licenses.nuget.org/Apache-2.0",
                HasInfo = true,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "sqlite-net-pcl",
                Version = "1.8.116",
                UrlInfo = "https://www.nuget.org/packages/sqlite-net-pcl/1.8.116/Licence",
                HasInfo = true,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Xam.Plugin.DeviceInfo",
                Version = "4.2.0-beta",
                UrlInfo = "https://github.com/jamesmontemagno/DeviceInfoPlugin/blob/master/LICENSE",
                HasInfo = true,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Xam.Plugin.Media",
                Version = "5.0.1",
                UrlInfo = "https://github.com/jamesmontemagno/MediaPlugin/blob/master/LICENSE",
                HasInfo = true,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Xamanimation",
                Version = "1.3.0",
                UrlInfo = "https://github.com/jsuarezruiz/Xamanimation/blob/master/LICENSE",
                HasInfo = true,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Xamarin.CommunityToolkit",
                Version = "1.2.0-pre",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Xamarin.Essentials",
                Version = "1.6.1",
                UrlInfo = "https://www.nuget.org/packages/Xamarin.Essentials/1.6.1/license",
                HasInfo = true,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Xamarin.FFImageLoading.Forms",
                Version = "2.4.11.982",
                UrlInfo = "https://raw.githubusercontent.com/luberda-molinet/FFImageLoading/master/LICENSE.md",
                HasInfo = true,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Xamarin.Forms",
                Version = "5.0.0.2012",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Xamarin.Forms.InputKit",
                Version = "3.7.2",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "Xamarin.FormsPancakeView",
                Version = "2.3.0.763-beta",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            LicensesList.Add(new Licenses
            {
                Name = "XF.Material",
                Version = "1.7.8",
                UrlInfo = "",
                HasInfo = false,
                Licence = AppResources.License_Info
            });
            // OrderByDescending on a bool puts true before false, and because the LINQ sort is
            // stable, each group keeps its insertion order. Of the 21 entries, the 8 with a link
            // come first (Branch-Xamarin-Linking-SDK, RestSharp, sqlite-net-pcl and so on, in the
            // order added). The 13 without a link follow, starting with Acr.UserDialogs.
            LicensesList = new ObservableCollection<Licenses>(LicensesList.OrderByDescending(x => x.HasInfo));
        }

        /// <summary>
        /// Runs as async void, so nothing awaits it. All exceptions are therefore caught inside
        /// rather than left to escape to the caller.
        /// </summary>
        public async void SelectedLicenseCommandExecute()
        {
            // With no selection the command does nothing; this also covers the call that can
            // follow the reset to null below.
            if(SelectedLicense != null)
            {
                try
                {
                    // A selected entry without a link is simply ignored, apart from the reset in
                    // finally.
                    if (SelectedLicense.HasInfo)
                    {
                        await Browser.OpenAsync(SelectedLicense.UrlInfo, BrowserLaunchMode.SystemPreferred);
                    }
                }
                catch (Exception ex)
                {
                    // Failures, such as the browser not opening, are reported to App Center
                    // Crashes and swallowed, so the user sees no error.
                    Crashes.TrackError(ex);
                }
                finally
                {
                    // Runs whether the page opened, was skipped or failed. The selection always
                    // ends up null, so picking the same entry again is a fresh selection.
                    SelectedLicense = null;
                }
            }
        }

        public async void BackCommandExecute()
        {
            // ".." is the Shell relative route for going back one page in the navigation stack.
            await Shell.Current?.GoToAsync("..");
        }

        public void HelpCommandExecute()
        {
            try
            {
                // Shows HelpPopUp over the current page through the Community Toolkit ShowPopup
                // extension; any exception is reported to Crashes and not rethrown.
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
