/*
 * Base class for the app's view models. It implements INotifyPropertyChanged through SetProperty,
 * which stores a value and raises PropertyChanged only when the value actually changed. It also
 * exposes shared services, navigation, localized resources and settings that are read from
 * Xamarin.Essentials Preferences. Several getters read Preferences directly on every access.
 */
using BeldaRo.Abstractions;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Services;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class BaseViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Resolved once from ServiceContainer when the view model is created, whereas DataStore
        /// and firebaseAnalytics ask DependencyService on every read.
        /// </summary>
        INotificationRegistrationService _notificationRegistrationService = ServiceContainer.Resolve<INotificationRegistrationService>();
        private INavigation navigation;
        private BranchIOService branchService = new BranchIOService();
        private LocalizedResources resources;
        private bool canExecute;
        private CultureInfo currentCulture;
        private int convertedCulture;
        public INotificationRegistrationService NotificationRegistrationService
        {
            get => _notificationRegistrationService;
            set
            {
                SetProperty(ref _notificationRegistrationService, value);
            }
        }
        public INavigation Navigation
        {
            get =>  navigation;
            set
            {
                SetProperty(ref navigation, value);
            }
        }

        public IDataStore<Item> DataStore => DependencyService.Get<IDataStore<Item>>();
        public IFirebaseAnalyticsService firebaseAnalytics => DependencyService.Get<IFirebaseAnalyticsService>();
        public BranchIOService BranchService
        {
            get => branchService;
            set
            {
                SetProperty(ref branchService, value);
            }
        }
        public LocalizedResources Resources
        {
            get => resources;
            set
            {
                SetProperty(ref resources, value);
            }
        }
        public bool CanExecute
        {
            // Each read returns the stored "IsInUS" preference, or false when it is unset.
            get => Preferences.Get($"IsInUS", false);
            set
            {
                SetProperty(ref canExecute, value);
            }
        }
        public CultureInfo CurrentCulture
        {
            // A new CultureInfo is built on each read from the saved "Language" preference, with
            // "es-MX" as the default when it is unset.
            get => new CultureInfo(Preferences.Get("Language", "es-MX"));
            set
            {
                SetProperty(ref currentCulture, value);
            }

        }
        public int ConvertedCulture
        {
            // Maps the culture name to a number: "es-MX" gives 2 and any other name gives 1.
            get => CurrentCulture.Name == "es-MX" ? 2 : 1;
            set
            {
                SetProperty(ref convertedCulture, value);
            }

        }
        bool isBusy = false;
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                SetProperty(ref isBusy, value);
            }
        }
        string title = string.Empty;
        
       
        public BaseViewModel()
        {
            // Localized strings come from AppResources in App.CurrentLanguage, fixed at
            // construction time.
            Resources = new LocalizedResources(typeof(AppResources), App.CurrentLanguage);
        }
        public string Title
        {            
            get => title;
            set => SetProperty(ref title, value);
        }
        bool isCurrentPage = true;
        public bool IsCurrentPage
        {
            get { return isCurrentPage; }
            set
            {
                SetProperty(ref isCurrentPage, value);
            }
        }
        
        protected bool SetProperty<T>(ref T backingStore, T value, [System.Runtime.CompilerServices.CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            // An equal value returns false without notifying, so bindings don't refresh when
            // nothing changed, and callers can use the result to tell whether a value was stored.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;
            backingStore = value;
            // onChanged runs after the new value is stored but before PropertyChanged is raised.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            try
            {
                // Copying the handler to a local means a listener that unsubscribes between the
                // null check and the call cannot cause a null invocation.
                var changed = PropertyChanged;
                if (changed == null)
                    return;

                changed.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
            catch (Exception ex)
            {
                // An exception from any listener is reported to App Center and swallowed, so it
                // never reaches the property setter.
                Crashes.TrackError(ex);

            }

        }
        #endregion
    }
}
