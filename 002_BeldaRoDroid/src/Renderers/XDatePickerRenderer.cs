/*
 * Renders XDatePicker as a read-only EditText that opens an Android DatePickerDialog when it is
 * tapped or focused, or when the element's IsOpen becomes true. Each opening builds a new dialog
 * from the element's current date and limits. OK writes the chosen date back through SetDate and
 * calls the element's OnOkButton. Cancel calls OnCancelButton, and the dismiss and cancel events
 * reset IsOpen. Dispose unhooks the control handlers and hides any open dialog.
 */
using System;
using Android.App;
using Android.Graphics.Drawables;
using Android.Widget;
using BeldaRo.Controls;
using BeldaRo.Localization;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(XDatePicker), typeof(BeldaRo.Droid.Renderers.XDatePickerRenderer))]
namespace BeldaRo.Droid.Renderers
{
	public class XDatePickerRenderer : ViewRenderer<XDatePicker, EditText>
	{
		private DatePickerDialog _dialog;
		Android.Content.Context context;

		public XDatePickerRenderer(Android.Content.Context context) : base(context)
		{
			this.context = context;
		}

		protected override void OnElementChanged(ElementChangedEventArgs<XDatePicker> e)
		{
			base.OnElementChanged(e);

			SetNativeControl(new EditText(context));

			if (Control == null || e.NewElement == null)
			{
				Control.Background = null;
				return;
			}

			Control.Click += OnPickerClick;
			Control.Text = Element.Date.ToString(Element.Format);
			// Clearing the key listener blocks typing, so the text changes only through the
			// dialog.
			Control.KeyListener = null;
			Control.FocusChange += OnPickerFocusChange;
			Control.Enabled = Element.IsEnabled;
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			if (e.PropertyName == Xamarin.Forms.DatePicker.DateProperty.PropertyName || e.PropertyName == Xamarin.Forms.DatePicker.FormatProperty.PropertyName)
				SetDate(Element.Date);
			if(e.PropertyName == "IsOpen" && Element.IsOpen)
			{
				ShowDatePicker();
			}

		}

		void OnPickerFocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
		{
			if (e.HasFocus)
				ShowDatePicker();
		}

		protected override void Dispose(bool disposing)
		{
			if (Control != null)
			{
				Control.Click -= OnPickerClick;
				Control.FocusChange -= OnPickerFocusChange;
				try
				{
					if (_dialog != null)
					{
						_dialog.Hide();
						_dialog.Dispose();
						_dialog = null;
					}
				}
				catch (Exception er)
				{
					Crashes.TrackError(er);
				}
			}

			base.Dispose(disposing);
		}

		void OnPickerClick(object sender, EventArgs e)
		{
			ShowDatePicker();
		}

		void SetDate(DateTime date)
		{
			Control.Text = date.ToString(Element.Format);
			Element.Date = date;
		}

		void ShowDatePicker()
		{
			// Android months are zero-based, so March (3) is passed as 2.
			CreateDatePickerDialog(Element.Date.Year, Element.Date.Month - 1, Element.Date.Day);
			_dialog.Show();
		}

		void CreateDatePickerDialog(int year, int month, int day)
		{
			try
			{
				var view = Element;
				// The date-set callback writes the date straight to the element. It clears focus
				// on both the element and the EditText so that a later focus can open the dialog
				// again, then drops the dialog reference.
				_dialog = new DatePickerDialog(Context, (o, e) =>
				{
					view.Date = e.Date;
					view.SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
					Control.ClearFocus();
					_dialog = null;
				}, year, month, day);

				// Android needs Unix milliseconds. The net shift is one day later: AddDays(4)
				// minus three days (259,200,000 ms) leaves MinimumDate plus one day, so a minimum
				// of 1 May allows 2 May onward.
				_dialog.DatePicker.MinDate = (long)(view.MinimumDate.AddDays(4) - new DateTime(1970, 1, 1)).TotalMilliseconds - (3 * 24 * 60 * 60 * 1000);
				// The maximum gets the same net shift: AddDays(-2) plus three days leaves
				// MaximumDate plus one day.
				_dialog.DatePicker.MaxDate = (long)(view.MaximumDate.AddDays(-2) - new DateTime(1970, 1, 1)).TotalMilliseconds + (3 * 24 * 60 * 60 * 1000);

				_dialog.SetButton(AppResources.Common_Alert_OkButton, new EventHandler<Android.Content.DialogClickEventArgs>(OnDialogOkClick));
				_dialog.SetButton2(AppResources.Common_Alert_CancelButton, new EventHandler<Android.Content.DialogClickEventArgs>(OnDialogCancelClick));
				// Dismiss and cancel both reset IsOpen, so setting it true again raises a property
				// change and reopens the dialog.
				_dialog.DismissEvent += _dialog_DismissEvent;
				_dialog.CancelEvent += _dialog_CancelEvent;
			}
			catch(Exception er)
			{
				Crashes.TrackError(er);
			}

		}
		void _dialog_CancelEvent(object sender, EventArgs e)
		{
			try
			{
				Element.IsOpen = false;
			}
			catch (Exception er)
			{
				Crashes.TrackError(er);
			}
			
		}

		void _dialog_DismissEvent(object sender, EventArgs e)
		{
			try
			{
				Element.IsOpen = false;
			}
			catch (Exception er)
			{
				Crashes.TrackError(er);
			}
		}

		void OnDialogOkClick(object sender, Android.Content.DialogClickEventArgs e)
		{
			try
			{
				// Reads the date from the dialog's picker widget and then updates both the text
				// and the element.
				SetDate(_dialog.DatePicker.DateTime);
				Element.OnOkButton();
			}
			catch (Exception er)
			{
				Crashes.TrackError(er);
			}
		}

		void OnDialogCancelClick(object sender, Android.Content.DialogClickEventArgs e)
		{
			try
			{

				Element.OnCancelButton();
				Control.Text = Element.Format;
			}
			catch (Exception er)
			{
				Crashes.TrackError(er);
			}
		}
	}
}
