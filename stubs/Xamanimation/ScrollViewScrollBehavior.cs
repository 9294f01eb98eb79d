// Stand-in for Xamanimation's ScrollViewScrollBehavior: snap-scrolling by screens, which a text screen does not do.
using System;
using Xamarin.Forms;

namespace Xamanimation
{
    public enum ScrollDirection
    {
        Left,
        Right
    }

    /// <summary>
    /// Snaps a ScrollView by whole screens. Nothing scrolls on a text screen, so its events are
    /// never raised.
    /// </summary>
    public class ScrollViewScrollBehavior : Behavior<ScrollView>
    {
        public static readonly BindableProperty ScrollDirectionProperty =
            BindableProperty.Create(nameof(ScrollDirection), typeof(ScrollDirection), typeof(ScrollViewScrollBehavior), ScrollDirection.Right);

        public static readonly BindableProperty ScreensProperty =
            BindableProperty.Create(nameof(Screens), typeof(int), typeof(ScrollViewScrollBehavior), 1);

        public static readonly BindableProperty SnapScrollLayoutProperty =
            BindableProperty.Create(nameof(SnapScrollLayout), typeof(ScrollOrientation), typeof(ScrollViewScrollBehavior), ScrollOrientation.Horizontal);

        public event EventHandler AnimationStarted;

        public event EventHandler AnimationFinished;

        public ScrollDirection ScrollDirection
        {
            get => (ScrollDirection)GetValue(ScrollDirectionProperty);
            set => SetValue(ScrollDirectionProperty, value);
        }

        public int Screens
        {
            get => (int)GetValue(ScreensProperty);
            set => SetValue(ScreensProperty, value);
        }

        public ScrollOrientation SnapScrollLayout
        {
            get => (ScrollOrientation)GetValue(SnapScrollLayoutProperty);
            set => SetValue(SnapScrollLayoutProperty, value);
        }
    }
}
