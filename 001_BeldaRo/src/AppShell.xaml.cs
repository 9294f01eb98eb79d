using Acr.UserDialogs;
using BeldaRo.Extensions;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Services;
using BeldaRo.ViewModels;
using BeldaRo.Views;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.Enums;
using static BeldaRo.Constants;


namespace BeldaRo
{
    public partial class AppShell : Shell
    {
    }
}
