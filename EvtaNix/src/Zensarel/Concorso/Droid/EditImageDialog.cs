/*
 * Shows the profile-picture options dialog: take a photo, pick from the library, or delete the
 * current picture. Each button raises OnChoise with its choice and then dismisses the dialog.
 * Cancelling sets cancelled and raises OnChoise with default arguments, so handlers should check
 * cancelled before acting on the choice. Buttons are disabled when the media plugin reports the
 * capability missing, or when no profile image exists.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Content;
using Android.Widget;
using EvtaNix.Libs.Shared;
using Android.Graphics;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class EditImageDialog : DialogFragment
	{
		Button btnScatta;
		Button btnCerca;
		Button btnElimina;

		/// <summary>
		/// When no handler is set, clicks still dismiss the dialog but the choice goes nowhere.
		/// </summary>
		public EventHandler<EvtaNix.bl.contracts.EditImageDialogEventArgs> OnChoise { get; set; }

		public bool cancelled
		{
			get;
			private set;
		}

		public EditImageDialog() : base()
		{
		}

		public static EditImageDialog NewInstance()
		{
			
			return new EditImageDialog();
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Cancelable lets back or an outside touch close the dialog and reach OnCancel.
			Cancelable = true;

			if (savedInstanceState != null)
			{
				// Restore all instance state variables
			}
			else if (Arguments != null)
			{
				// Otherwise restore all the variables from arguments bundle
				// if they exist
			}

			// SetStyle runs in OnCreate, before the dialog is built, which is when the style takes
			// effect.
			SetStyle(DialogFragmentStyle.NoTitle, Resource.Style.CustomDialog);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.layoutEditImage, container, false);
		}

		/// <summary>
		/// Called when the Fragment's view has been created.
		/// </summary>
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			btnScatta = view.FindViewById<Button>(Resource.Id.dialogScatta_Button);
			btnCerca = view.FindViewById<Button>(Resource.Id.dialogCerca_Button);
			btnElimina = view.FindViewById<Button>(Resource.Id.dialogElimina_Button);

			// The plugin is initialized before its capability flags are read below.
			CrossMedia.Current.Initialize();

			// AND-assignment can only turn a button off, so a button disabled in the layout stays
			// disabled.
			btnCerca.Enabled &= CrossMedia.Current.IsPickPhotoSupported;
			btnScatta.Enabled &= CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;
			btnElimina.Enabled &= ApplicationManagerBase.ImgProfileExists();
			
		}

		/// <summary>
		/// Called when the Fragment is visible to the user.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();

			// Handlers are attached on resume and removed on pause, so clicks are handled only
			// while the dialog is resumed and are never doubled.
			btnScatta.Click += BtnScatta_Click;
			btnCerca.Click += BtnCerca_Click;
			btnElimina.Click += BtnElimina_Click;
		}

		/// <summary>
		/// Called when the Fragment is no longer resumed.
		/// </summary>
		public override void OnPause()
		{
			base.OnPause();

			btnScatta.Click -= BtnScatta_Click;
			btnCerca.Click -= BtnCerca_Click;
			btnElimina.Click -= BtnElimina_Click;
		}

		/// <summary>
		/// Manages the Take Photo Button click event.
		/// </summary>
		void BtnScatta_Click(object sender, EventArgs e)
		{
			if(OnChoise != null)
			{
				OnChoise(this, new EvtaNix.bl.contracts.EditImageDialogEventArgs { choise = EvtaNix.bl.contracts.EditImageChoise.Camera });
			}

			Dismiss();
		}

		void BtnCerca_Click(object sender, EventArgs e)
		{
			if (OnChoise != null)
			{
				OnChoise(this, new EvtaNix.bl.contracts.EditImageDialogEventArgs { choise = EvtaNix.bl.contracts.EditImageChoise.Library });
			}

			Dismiss();
		}

		void BtnElimina_Click(object sender, EventArgs e)
		{
			if (OnChoise != null)
			{
				OnChoise(this, new EvtaNix.bl.contracts.EditImageDialogEventArgs { choise = EvtaNix.bl.contracts.EditImageChoise.DeleteProfilePicture });
			}

			Dismiss();
		}

		public override void OnCancel(IDialogInterface dialog)
		{
			base.OnCancel(dialog);

			cancelled = true;

			if (OnChoise != null)
			{
				// The empty arguments leave choise at its default value.
				OnChoise(this, new EvtaNix.bl.contracts.EditImageDialogEventArgs { });
			}
		}
	}
}
