/*
 * Backs the update-version popup. The constructor formats labels for the latest and installed
 * versions, builds display text for each release in GlobalValues.ReleaseNotes, and wires two
 * commands. Both commands close all open popups, and the update command opens the store first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using BeldaRo.Helpers;
using BeldaRo.Data;
using Rg.Plugins.Popup.Services;
using BeldaRo.Utils;
using BeldaRo.Data.Configuration;
using Refit;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace BeldaRo.ViewModels
{
    public class UpdateVersionViewModel : BaseViewModel
    {
        #region Statics
        public static string TAG = nameof(UpdateVersionViewModel);
        #endregion

        #region Commands
        public Command UpdateCommand { get; set; }
        public Command RemindMeLaterCommand { get; set; }
        #endregion

        #region Properties
        public string TitleModal => Localization.AppResources.Update_Version_Alert_Title;
        public string UpdateButton => Localization.AppResources.Update_Version_Alert_Update_Button;
        public string RemindMeLaterButton => Localization.AppResources.Update_Version_Alert_RemindMeLater_Button;

        /// <summary>
        /// Holds the already formatted label, not the bare version number.
        /// </summary>
        public string latestVersion;
        public string LatestVersion
        {
            get { return latestVersion; }
            set { SetProperty(ref latestVersion, value); }
        }

        public string oldVersion;
        public string OldVersion
        {
            get { return oldVersion; }
            set { SetProperty(ref oldVersion, value); }
        }

        public bool isRequired;
        public bool IsRequired
        {
            get { return isRequired; }
            set { SetProperty(ref isRequired, value); }
        }

        /// <summary>
        /// The same list instance as GlobalValues.ReleaseNotes, so edits made in the constructor
        /// persist after this view model.
        /// </summary>
        public List<AppRelease> releaseNotes;
        public List<AppRelease> ReleaseNotes
        {
            get { return releaseNotes; }
            set { SetProperty(ref releaseNotes, value); }
        }

        public bool isReleaseNotesSectionVisible;
        public bool IsReleaseNotesSectionVisible
        {
            get { return isReleaseNotesSectionVisible; }
            set { SetProperty(ref isReleaseNotesSectionVisible, value); }
        }

        public string textColorTitle;
        public string TextColorTitle
        {
            get { return textColorTitle; }
            set { SetProperty(ref textColorTitle, value); }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// The version labels come from localized format strings, so latestVersion is inserted into
        /// resource text rather than shown alone.
        /// </summary>
        public UpdateVersionViewModel(bool isRequired, string latestVersion)
        {
            LatestVersion = string.Format(Localization.AppResources.Update_Version_Alert_Latest_Version, latestVersion);
            OldVersion = string.Format(Localization.AppResources.Update_Version_Alert_Old_Version, VersionTracking.CurrentVersion);
            UpdateCommand = new Command(async () => await UpdateCommandExecute());
            RemindMeLaterCommand = new Command(async () => await RemindMeLater());

            //Get Release Notes
            if (GlobalValues.ReleaseNotes != null)
            {
                // The section is visible only when there is at least one release.
                IsReleaseNotesSectionVisible = GlobalValues.ReleaseNotes.Any();

                // Reset after each release, so newlines separate notes only within one release.
                int i = 0;

                foreach (AppRelease appRelease in GlobalValues.ReleaseNotes)
                {
                    //Just Make here the UI TITLE, FOLLOW PARAMETERS TO MANIPULATE
                    appRelease.Version = Localization.AppResources.App_Version + " " + appRelease.Version;

                    foreach (ReleaseNotes notes in appRelease.Notes)
                    {
                        if (i >= 1)
                        {
                            appRelease.FormatedNotes += Environment.NewLine;
                        }

                        // Starting from an empty FormatedNotes, notes "A" and "B" give ". A", a
                        // newline, then ". B".
                        appRelease.FormatedNotes = appRelease.FormatedNotes + ". " + notes.Text;
                        i++;
                    }

                    i = 0;
                }

                ReleaseNotes = GlobalValues.ReleaseNotes;
            }

            // Stores the negation of the constructor argument, so a required update sets
            // IsRequired to false.
            IsRequired = !isRequired;
        }

        #endregion

        #region Methods
        public async Task UpdateCommandExecute()
        {
            await OpenStore.OpenStoreForUpdate();
            // Awaits the store call first, then pops every popup with animation.
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        public async Task RemindMeLater()
        {
            await PopupNavigation.Instance.PopAllAsync(true);
        }
        #endregion
    }
}
