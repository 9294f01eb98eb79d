/*
 * Replaces the Shell bottom navigation appearance with a tracker that leaves styling alone and
 * only puts a badge on the third tab when an update is flagged. The exported ShellRenderer hands
 * out this tracker. SetAppearance draws the badge at once when GlobalValues.IsUpdateAvailable is
 * true, then subscribes to the "ChangeIconHome" message so that ConfigureBadge can draw it again
 * later.
 */
using Android.Content;
using AndroidX.Core.Content;
using Google.Android.Material.BottomNavigation;
using BeldaRo.Data;
using BeldaRo.Localization;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Shell), typeof(BeldaRo.Droid.Renderers.TabBarShellRenderer))]
namespace BeldaRo.Droid.Renderers
{
    public class TabBarShellRenderer : ShellRenderer
    {
        public TabBarShellRenderer(Context context) : base(context)
        {          
        }

        protected override IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(ShellItem shellItem)
        {
            return new CustomBottomNavAppearance();
        }
    }

    public class CustomBottomNavAppearance : IShellBottomNavViewAppearanceTracker
    {
        /// <summary>
        /// Keeps the bottom view from SetAppearance so that the message handler, which runs after
        /// SetAppearance has returned, can reach it.
        /// </summary>
        private BottomNavigationView _bottomView;

        public void ResetAppearance(BottomNavigationView bottomView)
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public void SetAppearance(BottomNavigationView bottomView, IShellAppearanceElement appearance)
        {
            if(bottomView != null)
            {
                _bottomView = bottomView;
                if(_bottomView != null && GlobalValues.IsUpdateAvailable)
                {
                    CreateBadge(bottomView);
                }

                // The subscription is keyed to this tracker instance, and its handler reuses the
                // stored view instead of the parameter.
                MessagingCenter.Subscribe<string>(this, "ChangeIconHome", s => {
                    ConfigureBadge(_bottomView);
                });
            }
        }

        private void ConfigureBadge(BottomNavigationView bottomView)
        {
            // Badges the tab only when the item at index 2 carries the More title and an update is
            // flagged. A null view or menu turns the comparison into a null check, which fails.
            if(bottomView?.Menu?.GetItem(2)?.TitleCondensedFormatted.ToString() == AppResources.More_Title && GlobalValues.IsUpdateAvailable)
            {
                CreateBadge(bottomView);
            }
        }

        private void BottomView_ItemSelected(object sender, Google.Android.Material.Navigation.NavigationBarView.ItemSelectedEventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    var bottomNavigation = (BottomNavigationView)sender;

                    if(e.Item.ToString().ToLower() == AppResources.More_Title.ToLower() && GlobalValues.IsUpdateAvailable)
                    {
                        CreateBadge(bottomNavigation);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void CreateBadge(BottomNavigationView bottomNavigation)
        {
            // GetOrCreateBadge returns the tab's existing badge if there is one, so repeated calls
            // update a single badge instead of stacking new ones. Index 2 is the third tab.
            var badge = bottomNavigation.GetOrCreateBadge(2);
            badge.Number = 1;
            badge.VerticalOffset = 20;
            badge.BackgroundColor = ContextCompat.GetColor(Android.App.Application.Context, 2131099648);
            badge.SetVisible(true);
        }
    }
}
