/*
 * Lets the signed-in user edit their first name, last name, birth date, email, optional new
 * password and profile picture. Initialize binds the views and builds editImage and
 * editImageManager, which handle the picture. UpdateEditText fills the fields from
 * ApplicationManagerBase. Any text edit or date pick sets the shared changed flag, which
 * BtnSalva_Click needs before it validates and calls SendData. ResponseSuccess then writes the
 * accepted values back into ApplicationManagerBase. The flag and the temporary image path are
 * saved in the Bundle so they survive the activity being recreated.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Lyft.Scissors;
using Plugin.Media;
using TImage = Android.Graphics.Bitmap;
using Java.Util;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Text.Method;
using Android.Views;
using EvtaNix.Libs.Shared;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using EvtaNix.Utils;
using EvtaNix.Zensarel.Concorso;
using Android.Text.Style;
using Android.Graphics;
using Android.Support.V7.App;
using Android.Text;
using Android.Content;
using Java.Text;
using System.Globalization;
using static Android.App.DatePickerDialog;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Activity (Label = "Modifica Profilo", ScreenOrientation = ScreenOrientation.Portrait, ParentActivity = typeof(MainActivity))]			
	public class EditProfileActivity : PageControllerBase
	{
		/// <summary>
		/// Bundle keys. SetVars and SaveInstanceState must use the same strings.
		/// </summary>
		const string E_CHANCHED = "changed";
		const string E_TEMPFILEPATH = "tempFilePath";
		ImageView imgProfile;
		Button btnImage;
		EditText eNomeUtente;
		EditText eCognomeUtente;
		EditText eMail;
		EditText eDataNascita;
		TextInputEditText ePassword;
		TextInputEditText ePasswordRe;
		Button btnAnnulla;
		Button btnSalva;
		EditImageDialog imageDialog;
		EditImageManager editImageManager;
		TEditImage editImage;
		/// <summary>
		/// Holds the date the picker opens on. eBirthdayTouch writes it through the out parameter
		/// of TryParseExact.
		/// </summary>
		DateTime date;
		CalendarSpinnerDialog datePicker;
		string tempFilePath;
		/// <summary>
		/// True once any field differs from what UpdateEditText loaded. BtnSalva_Click does nothing
		/// while it is false.
		/// </summary>
		bool changed;

		public EditProfileActivity ()
		{
		}

		public override void Initialize ()
		{
			base.Initialize ();
			SetContentView (Resource.Layout.EditProfile);
			SetToolBar (false, string.Empty);
			// After the activity is recreated, the FragmentManager may still hold a shown picker
			// under this tag. Its dismiss handler is reattached so the result still reaches this
			// instance.
			datePicker = this.FragmentManager.FindFragmentByTag("datePicker") as CalendarSpinnerDialog;
			if (datePicker != null)
				datePicker.OnDismissDialog += DatePicker_OnDismissDialog;
			imgProfile = FindViewById<ImageView> (Resource.Id.imgProfile);
			btnImage = FindViewById<Button> (Resource.Id.btnTakePicture);
			eNomeUtente = FindViewById<EditText> (Resource.Id.nome);
			eCognomeUtente = FindViewById<EditText> (Resource.Id.cognome);
			eMail = FindViewById<EditText> (Resource.Id.email);
			eDataNascita = FindViewById<EditText> (Resource.Id.nascita);
			ePassword = FindViewById<TextInputEditText> (Resource.Id.password);
			ePasswordRe = FindViewById<TextInputEditText> (Resource.Id.password2);
			btnAnnulla = FindViewById<Button> (Resource.Id.btn_annulla);
			btnSalva = FindViewById<Button> (Resource.Id.btn_salva);
			// The birth date field cannot be focused, so no keyboard opens. Touching it opens the
			// date picker instead.
			eDataNascita.Clickable = true;
			eDataNascita.Focusable = false;
			Window.SetSoftInputMode (SoftInput.StateAlwaysHidden | SoftInput.AdjustPan);

			// editImage receives whatever tempFilePath holds at this point, so the restored value
			// has to be in the field before this runs.
			editImage = new TEditImage (imgProfile, this);
			editImage.tempFilePath = tempFilePath;
			editImageManager = new EditImageManager (this, editImage, this);
			// Reattaches a picture-choice dialog that survived recreation, the same way as the
			// date picker above.
			imageDialog = FragmentManager.FindFragmentByTag("EditImageDialog") as EditImageDialog;
			if (imageDialog != null)
				imageDialog.OnChoise += ImageDialog_OnChoise;
		}

		public override void UpdateLayout ()
		{
			base.UpdateLayout ();
			UpdateEditText ();
			editImageManager.SetImgProfileToView ();
		}

		/// <summary>
		/// Nulls the view references, then disposes the picture helpers before the base class runs
		/// its own cleanup.
		/// </summary>
		public override void DisposeEx (bool dismissController)
		{
			imgProfile = null;
			btnImage = null;
			eNomeUtente = null;
			eCognomeUtente = null;
			eMail = null;
			eDataNascita = null;
			ePassword = null;
			ePasswordRe = null;
			btnAnnulla = null;
			btnSalva = null;
			imageDialog = null;
			if (editImage != null)
			{
				editImage.DisposeEx ();
				editImage = null;
			}
			if (editImageManager != null)
			{
				editImageManager.DisposeEx ();
				editImageManager = null;
			}
			base.DisposeEx(dismissController);

		}

		public override void SetEvents()
		{
			base.SetEvents();
			btnSalva.Click += BtnSalva_Click;
			btnAnnulla.Click += BtnAnnulla_Click;
			btnImage.Click += BtnImage_Click;
			eNomeUtente.TextChanged += TextChanged;
			eCognomeUtente.TextChanged += TextChanged;
			eMail.TextChanged += TextChanged;
			eDataNascita.TextChanged += TextChanged;
			ePassword.TextChanged += TextChanged;
			ePasswordRe.TextChanged += TextChanged;
			eDataNascita.Touch += eBirthdayTouch;
		}

		public override void UnsetEvents()
		{
			base.UnsetEvents();
			btnSalva.Click -= BtnSalva_Click;
			btnAnnulla.Click -= BtnAnnulla_Click;
			btnImage.Click -= BtnImage_Click;
			eNomeUtente.TextChanged -= TextChanged;
			eCognomeUtente.TextChanged -= TextChanged;
			eMail.TextChanged -= TextChanged;
			eDataNascita.TextChanged -= TextChanged;
			ePassword.TextChanged -= TextChanged;
			ePasswordRe.TextChanged -= TextChanged;
			eDataNascita.Touch -= eBirthdayTouch;
		}

		protected override void SetVars (Bundle savedInstanceState)
		{
			base.SetVars (savedInstanceState);
			// Reads the values written by SaveInstanceState. A missing key gives false for changed
			// and null for the path.
			changed = savedInstanceState.GetBoolean (E_CHANCHED);
			tempFilePath = savedInstanceState.GetString (E_TEMPFILEPATH);
		}

		protected override void SaveInstanceState (Bundle outState)
		{
			base.SaveInstanceState (outState);
			outState.PutBoolean (E_CHANCHED, changed);
			if (editImage != null)
			{
				// The path is read back from editImage because a camera capture may have changed
				// it since Initialize.
				tempFilePath = editImage.tempFilePath;
				outState.PutString (E_TEMPFILEPATH, tempFilePath);
			}
		}

		void eBirthdayTouch (object sender, View.TouchEventArgs e)
		{
			// Touch fires for every touch event, for example both down and up. While a picker
			// exists, this guard stops a second one from opening.
			if (datePicker != null)
				return;
			var formats = new string[] { "dd/MM/yyyy" };
			if (!string.IsNullOrEmpty (eDataNascita.Text))
			{
				// The text must match dd/MM/yyyy exactly. For example, "31/02/1990" or "1/2/1990"
				// fails and the picker opens on today.
				if (!DateTime.TryParseExact (eDataNascita.Text, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				{
					try
					{
						date = DateTime.Today;
					}
					catch (Exception ex)
					{
						Xamarin.Insights.Report (ex);
						date = new DateTime (2017, 1, 1);
					}
				}
			}
			else
			{
				try
				{
					date = DateTime.Today;
				}
				catch (Exception ex)
				{
					Xamarin.Insights.Report (ex);
					date = new DateTime (2017, 1, 1);
				}
			}

			datePicker = CalendarSpinnerDialog.NewInstance (date.Day, date.Month, date.Year);
			datePicker.OnDismissDialog += DatePicker_OnDismissDialog;
			datePicker.Show (this.FragmentManager, "datePicker");
		}

		private void DatePicker_OnDismissDialog(object sender, CalendarSpinnerDialog.CalendarSpinnerEventArgs e)
		{
			// The picker is unhooked and cleared even when cancelled, so the next touch can open a
			// new one.
			datePicker.OnDismissDialog -= DatePicker_OnDismissDialog;
			datePicker.Dismiss ();
			datePicker = null;
			if (!e.cancelled)
			{
				var format = "dd/MM/yyyy";
				// For example, 5 March 1990 becomes "05/03/1990", the same format that
				// BtnSalva_Click and eBirthdayTouch parse.
				eDataNascita.Text = e.curDate.ToString (format, CultureInfo.InvariantCulture);
				changed = true;
			}
		}

		private void UpdateEditText()
		{
			eNomeUtente.Text = ApplicationManagerBase.Nome;
			eCognomeUtente.Text = ApplicationManagerBase.Cognome;
			eDataNascita.Text = ApplicationManagerBase.Birthday;
			eMail.Text = ApplicationManagerBase.EMail;
			// The password fields start empty. An empty password means the stored password is left
			// unchanged.
			ePassword.Text = string.Empty;
			ePasswordRe.Text = string.Empty;
		}

		void BtnSalva_Click (object sender, EventArgs e)
		{
			if (changed)
			{
				// Checks run in a fixed order and the first failure shows its alert and stops. The
				// order is: required fields, adult age, email format, password length of at least
				// six, then the password repeat.
				if (   string.IsNullOrEmpty (eNomeUtente.Text)
					|| string.IsNullOrEmpty (eCognomeUtente.Text)
					|| string.IsNullOrEmpty (eDataNascita.Text)
					|| string.IsNullOrEmpty (eMail.Text))
				{
					ShowAlert (GetString (Resource.String.msgProfileNotValid), string.Empty);
					return;
				}
				if (!ValidateUtils.AdultWithBirthDay (ValidateUtils.TDateTimeFromString (eDataNascita.Text, "dd/MM/yyyy").dateTime))
				{
					ShowAlert (GetString (Resource.String.msgProfileDateNotValid), string.Empty);
					return;
				}
				if (!DroidUtils.EmailWithAddress (eMail.Text, true))
				{
					ShowAlert (GetString (Resource.String.msgProfileEmailNotValid), string.Empty);
					return;
				}
				// The password is optional. A five-character value such as "abc12" is rejected,
				// while an empty value skips both password checks.
				if (!string.IsNullOrEmpty (ePassword.Text) && ePassword.Text.Length < 6)
				{
					ShowAlert (GetString (Resource.String.msgPasswordNotValid), string.Empty);
					return;
				}
				if (!string.IsNullOrEmpty (ePassword.Text) && ePassword.Text != ePasswordRe.Text)
				{
					ShowAlert (GetString (Resource.String.msgRegPasswordEqual), string.Empty);
					return;
				}
				SendData<WSEditProfile> ();
			}
		}

		void BtnAnnulla_Click (object sender, EventArgs e)
		{
			UpdateEditText ();
			// Reset after reloading, because assigning the fields' Text raises TextChanged, which
			// sets the flag again.
			changed = false;
		}

		void BtnImage_Click(object sender, EventArgs e)
		{
			// Reuses a dialog already registered under the tag, otherwise creates one. The handler
			// is added on each show and removed in ImageDialog_OnChoise.
			imageDialog = FragmentManager.FindFragmentByTag("EditImageDialog") as EditImageDialog;
			if (imageDialog == null)
				imageDialog = EditImageDialog.NewInstance ();
			imageDialog.OnChoise += ImageDialog_OnChoise;
			imageDialog.Show (FragmentManager, "EditImageDialog");
		}

		async private void ImageDialog_OnChoise(object sender, EditImageDialogEventArgs e)
		{
			// Unsubscribing first keeps handlers from piling up across repeated shows of the same
			// dialog.
			imageDialog.OnChoise -= ImageDialog_OnChoise;
			if (imageDialog.cancelled)
				return;
			EditImageChoise choise = e.choise;
			if (choise == EditImageChoise.Library)
				await editImageManager.PickImage ();
			else if (choise == EditImageChoise.DeleteProfilePicture)
				await editImageManager.DeleteImg ();
			else if (choise == EditImageChoise.Camera)
				await editImageManager.TakePhoto ();
		}

		private void TextChanged (object sender, Android.Text.TextChangedEventArgs e)
		{
			changed = true;
		}

		/// <summary>
		/// Dispatches on the response type requested. Profile data goes to EditProfileRequest with
		/// the date converted by CreateDateStringForServer. WSEditImage delegates the picture
		/// upload to editImageManager.
		/// </summary>
		public override void SendData<T> ()
		{
			base.SendData<T> ();
			if (typeof(T) == typeof(WSEditProfile))
			{
				ApplicationManagerBase.EditProfileRequest (
					this.eNomeUtente.Text, this.eCognomeUtente.Text
					, ValidateUtils.CreateDateStringForServer (this.eDataNascita.Text), this.eMail.Text
					, this.ePassword.Text, this);
			}
			else if (typeof(T) == typeof(WSEditImage))
			{
				editImageManager.ChangeImageRequest ();
			}
		}

		public override void ResponseSuccess (IWSInfoEntity response, bool hideLoader = true)
		{
			base.ResponseSuccess (response, hideLoader);
			// Only after the server accepts the profile are the local values replaced. A different
			// email resets EMailVerified, and the stored password changes only if a new one was
			// typed.
			if (response is WSEditProfile)
			{
				this.changed = false;
				ApplicationManagerBase.Nome = this.eNomeUtente.Text;
				ApplicationManagerBase.Cognome = this.eCognomeUtente.Text;
				ApplicationManagerBase.Birthday = this.eDataNascita.Text;
				if (ApplicationManagerBase.EMail != this.eMail.Text)
				{
					ApplicationManagerBase.EMailVerified = false;
				}
				ApplicationManagerBase.EMail = this.eMail.Text;
				if (!string.IsNullOrEmpty (ePassword.Text))
					ApplicationManagerBase.Password = this.ePassword.Text;
				ShowAlert (GetString (Resource.String.msgProfileSave), string.Empty);
			}
		}
	}
}
