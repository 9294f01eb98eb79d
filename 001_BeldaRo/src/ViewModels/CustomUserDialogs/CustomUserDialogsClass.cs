/*
 * Shows two localized Acr.UserDialogs prompts. One is an alert after an image upload fails. The
 * other is a camera-permission confirm that, when the user allows it, opens the app settings
 * through the IOpenAppSettingsHelper dependency service.
 */
using Acr.UserDialogs;
using BeldaRo.DependencyServices;
using BeldaRo.Localization;
using Xamarin.Forms;
namespace BeldaRo.ViewModels.CustomUserDialogs
{
    public class CustomUserDialogsClass
    {
        public CustomUserDialogsClass()
        {
        }

        public void ErrorImageUploadDialog()
        {
            UserDialogs.Instance.Alert(new AlertConfig
            {
                Message = AppResources.ErrorImageUploaded_UserDialogs,
                OkText = AppResources.Close_UserDialogs,
                Title = AppResources.ErrorGenericTitle_UserDialogs,
            });
        }

        public void CameraPermissionsDialog()
        {
            // Confirm returns without waiting for the user. The answer arrives later in OnAction,
            // and declining does nothing.
            UserDialogs.Instance.Confirm(new ConfirmConfig
            {
                Message = AppResources.CameraPermissionsDescription_UserDialogs,
                OkText = AppResources.Allow_UserDialogs,
                CancelText = AppResources.Deny_UserDialogs,
                Title = AppResources.CameraPermissionsDescriptionTitle_UserDialogs,
                OnAction = (confirmed) =>
                {
                    if (confirmed)
                    {
                        DependencyService.Get<IOpenAppSettingsHelper>().OpenAppSettings();
                    }
                }
            });
        }
    }
}
