/*
 * DatePicker subclass that adds an IsOpen bindable flag, which binds TwoWay by default, plus
 * parameterless OkButton and CancelButton events. OnOkButton and OnCancelButton are public hooks
 * that raise those events.
 */
using Xamarin.Forms;

namespace BeldaRo.Controls
{
    public class XDatePicker: DatePicker
    {
        public event OkButtonEventHandler OkButton;
        public event CancelButtonEventHandler CancelButton;
        public delegate void OkButtonEventHandler();
        public delegate void CancelButtonEventHandler();

        public XDatePicker()
        {
           
        }

        public void OnOkButton()
        {
            OkButton?.Invoke();
        }

        /// <summary>
        /// IsOpen is reset only when a CancelButton handler is attached. OnOkButton never changes
        /// IsOpen.
        /// </summary>
        public void OnCancelButton()
        {
            if (CancelButton != null)
            {
                IsOpen = false;
                CancelButton();                
            }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(
            propertyName: "IsOpen",
            returnType: typeof(bool),
            declaringType: typeof(XDatePicker),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);


        /// <summary>
        /// Android opens the picker by setting IsOpen, and iOS by focusing the control. Other
        /// platforms do nothing.
        /// </summary>
        public void Open()
        {
            
            if (Device.RuntimePlatform == Device.Android)
            {                
                IsOpen = true; 
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                Focus();
            }
        }
    }
}
