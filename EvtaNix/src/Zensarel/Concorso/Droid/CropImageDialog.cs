using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Graphics;
using Lyft.Scissors;
using Android.Content.PM;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	/// <summary>
	/// Full-screen dialog that cannot be cancelled; it always reports back through OnCrop.
	/// </summary>
	public class CropImageDialog : DialogFragment
	{
		Button btnCrop;
		CropView cropView;

		private const string ARG_IMGPATH = "imgPath";

		private string imgPath;

		public EventHandler<CropImageDialogEventArgs> OnCrop { get; set; }

		public CropImageDialog() : base()
		{
		}

		/// <summary>
		/// The path goes into Arguments so it survives when the fragment is re-created.
		/// </summary>
		public static CropImageDialog NewInstance(string imgPath)
		{
			CropImageDialog crop = new CropImageDialog
			{
				Arguments = new Bundle()
			};

			// Pass all arguments in the arguments Bundle
			crop.Arguments.PutString(ARG_IMGPATH, imgPath);

			return crop;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Cancelable = false;

			// Saved state takes priority over Arguments; OnSaveInstanceState writes ARG_IMGPATH.
			if (savedInstanceState != null)
			{
				// Restore all instance state variables
				imgPath = savedInstanceState.GetString(ARG_IMGPATH);
			}
			else if (Arguments != null)
			{
				// Otherwise restore all the variables from arguments bundle
				// if they exist
				imgPath = Arguments.GetString(ARG_IMGPATH);
			}

		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutString(ARG_IMGPATH, imgPath);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.layoutCropImage, container, false);
		}

		/// <summary>
		/// Called when the Fragment's view has been created.
		/// </summary>
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			btnCrop = view.FindViewById<Button>(Resource.Id.btnCrop);
			cropView = view.FindViewById<CropView>(Resource.Id.cropView);
		}

		/// <summary>
		/// Called when the Fragment is visible to the user.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();

			// Click is attached on resume and detached on pause, so one handler is registered
			// while visible.
			btnCrop.Click += BtnCrop_Click;
		}

		/// <summary>
		/// Called when the Fragment is no longer resumed.
		/// </summary>
		public override void OnPause()
		{
			base.OnPause();

			btnCrop.Click -= BtnCrop_Click;
		}

		/// <summary>
		/// Called when the Fragment is started.
		/// </summary>
		public override void OnStart()
		{
			base.OnStart();

			var dialog = Dialog;

			if (dialog != null)
			{
				var width = ViewGroup.LayoutParams.MatchParent;
				var height = ViewGroup.LayoutParams.MatchParent;
				// Stretches the window, since the dialog would otherwise wrap its content.
				dialog.Window.SetLayout(width, height);
			}

			// The image is decoded at full size on every start, with no sampling.
			if(!string.IsNullOrEmpty(imgPath))
			{
				Bitmap bitmap = BitmapFactory.DecodeFile(imgPath);
				cropView.SetImageBitmap(bitmap);
				cropView.Invalidate();
			}
		}

		public override void OnCancel(IDialogInterface dialog)
		{
			base.OnCancel(dialog);

			if(OnCrop != null)
			{
				// A null bitmap tells listeners nothing was cropped.
				OnCrop(this, new CropImageDialogEventArgs { bitmap = null });
			}
		}

		/// <summary>
		/// Manages the Crop Button click event.
		/// </summary>
		void BtnCrop_Click(object sender, EventArgs e)
		{
			Bitmap croppedBitmap = cropView.Crop();

			if (OnCrop != null)
			{
				OnCrop(this, new CropImageDialogEventArgs { bitmap = croppedBitmap });
			}

			// Dismiss runs after the callback, so the listener gets the bitmap while the dialog is
			// still attached.
			Dismiss();
		}

		public class CropImageDialogEventArgs : EventArgs
		{
			public Bitmap bitmap { set; get; }
		}
	}
}
