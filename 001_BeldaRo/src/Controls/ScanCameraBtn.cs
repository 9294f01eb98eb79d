/*
 * Declares bindable properties on a ContentView and nothing else: there is no layout, no handler
 * and no change callback, so each value is only stored and read back through GetValue and
 * SetValue. Because the values live in the BindableObject store, XAML attributes, styles and
 * bindings can all set them, and each change raises the usual property-changed notification for
 * whatever binds to it. Each CLR wrapper casts the stored object straight to its declared type, so
 * the value stored must match the type given to Create.
 */
using Xamarin.Forms;

namespace BeldaRo.Controls
{
    /// <summary>
    /// Button area that opens the camera; the properties are its icon, captions, colours, font size
    /// and corner radius.
    /// </summary>
    public class ScanCameraBtn : ContentView
    {
        /// <summary>
        /// ImageIcon and the two string properties start as null until a page sets them.
        /// </summary>
        public static readonly BindableProperty ImageIconProperty =
            BindableProperty.Create(nameof(ImageIcon), typeof(ImageSource), typeof(ScanCameraBtn), null);

        public static readonly BindableProperty labelBackProperty =
            BindableProperty.Create(nameof(labelBack), typeof(string), typeof(ScanCameraBtn), null);

        public static readonly BindableProperty labelCancelProperty =
            BindableProperty.Create(nameof(labelCancel), typeof(string), typeof(ScanCameraBtn), null);

        /// <summary>
        /// All five Color properties, including TextColor, default to Color.Default, the
        /// Xamarin.Forms marker for no chosen colour.
        /// </summary>
        public static readonly BindableProperty BackgroundCProperty =
            BindableProperty.Create(nameof(BackgroundC), typeof(Color), typeof(ScanCameraBtn), Color.Default);

        public static readonly BindableProperty BorderTProperty =
            BindableProperty.Create(nameof(BorderT), typeof(Color), typeof(ScanCameraBtn), Color.Default);

        public static readonly BindableProperty FontBackProperty =
            BindableProperty.Create(nameof(FontBack), typeof(Color), typeof(ScanCameraBtn), Color.Default);

        public static readonly BindableProperty FontTProperty =
            BindableProperty.Create(nameof(FontT), typeof(Color), typeof(ScanCameraBtn), Color.Default);

        /// <summary>
        /// Declared here because ContentView has no TextColor of its own.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ScanCameraBtn), Color.Default);

        /// <summary>
        /// The default is written 14d so that it is boxed as a double; the getter unboxes with
        /// (double), which would fail on a boxed int.
        /// </summary>
        public static readonly BindableProperty FontFProperty =
            BindableProperty.Create(nameof(FontF), typeof(double), typeof(ScanCameraBtn), 14d);

        /// <summary>
        /// Stored as an int with a default of 0, so fractional radii cannot be kept.
        /// </summary>
        public static readonly BindableProperty CornerRadiusBtnProperty =
            BindableProperty.Create(nameof(CornerRadiusBtn), typeof(int), typeof(ScanCameraBtn), 0);

        public ImageSource ImageIcon
        {
            get { return (ImageSource)GetValue(ImageIconProperty); }
            set { SetValue(ImageIconProperty, value); }
        }

        /// <summary>
        /// labelBack and labelCancel keep their lower-case names. The nameof in each Create call
        /// ties the registered name to the property, so renaming the property also renames the XAML
        /// attribute.
        /// </summary>
        public string labelBack
        {
            get { return (string)GetValue(labelBackProperty); }
            set { SetValue(labelBackProperty, value); }
        }

        public string labelCancel
        {
            get { return (string)GetValue(labelCancelProperty); }
            set { SetValue(labelCancelProperty, value); }
        }

        public Color BackgroundC
        {
            get { return (Color)GetValue(BackgroundCProperty); }
            set { SetValue(BackgroundCProperty, value); }
        }

        public Color BorderT
        {
            get { return (Color)GetValue(BorderTProperty); }
            set { SetValue(BorderTProperty, value); }
        }

        public Color FontBack
        {
            get { return (Color)GetValue(FontBackProperty); }
            set { SetValue(FontBackProperty, value); }
        }

        public Color FontT
        {
            get { return (Color)GetValue(FontTProperty); }
            set { SetValue(FontTProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double FontF
        {
            get { return (double)GetValue(FontFProperty); }
            set { SetValue(FontFProperty, value); }
        }

        public int CornerRadiusBtn
        {
            get { return (int)GetValue(CornerRadiusBtnProperty); }
            set { SetValue(CornerRadiusBtnProperty, value); }
        }
    }
}
