/*
 * Shows a static page after the plays are over. Four text labels are tilted and flipped during
 * Initialize, and the end button, the toolbar Up item and the back key all hand navigation to
 * ApplicationManager with the Home state.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using EvtaNix.Libs.Shared;
using Android.Views;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Activity(Label = "GrattApp", ParentActivity = typeof(MainActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class FineGiocateActivity : PageControllerBase
	{
		public FineGiocateActivity()
		{

		}


		TextView lblText1;
		TextView lblText2;
		TextView lblText3;
		TextView lblText4;

		Button btnFine;

		public override void Initialize()
		{
			base.Initialize();

			SetContentView(Resource.Layout.fine_giocate_page);
			//Ora è accessibile

			lblText1 = FindViewById<TextView>(Resource.Id.lblText1);
			lblText2 = FindViewById<TextView>(Resource.Id.lblText2);
			lblText3 = FindViewById<TextView>(Resource.Id.lblText3);
			lblText4 = FindViewById<TextView>(Resource.Id.lblText4);

			btnFine = FindViewById<Button>(Resource.Id.btnFine);

			// A rotation of 171 plus a scale of -1 on both axes, which equals a 180-degree turn,
			// leaves the texts upright but tilted to 351 degrees.
			lblText1.Rotation = 171;
			lblText2.Rotation = 171;
			lblText3.Rotation = 171;
			lblText4.Rotation = 171;

			lblText1.ScaleX = -1;
			lblText1.ScaleY = -1;
			lblText2.ScaleX = -1;
			lblText2.ScaleY = -1;
			lblText3.ScaleX = -1;
			lblText3.ScaleY = -1;
			lblText4.ScaleX = -1;
			lblText4.ScaleY = -1;

			SetToolBar(Resource.Drawable.gratta_btn_toolbar);

		}

		public override void DisposeEx(bool dismissController)
		{
			lblText1 = null;
			lblText2 = null;
			lblText3 = null;
			lblText4 = null;


			btnFine = null;

			base.DisposeEx(dismissController);
		}

		public override void SetEvents()
		{
			base.SetEvents();

			// Initialize must already have run, because btnFine is used here and in UnsetEvents
			// without a null check.
			btnFine.Click += BtnFine_Click;

		}

		public override void UnsetEvents()
		{
			base.UnsetEvents();

			btnFine.Click -= BtnFine_Click;

		}

		void BtnFine_Click(object sender, EventArgs e)
		{
			ApplicationManager.SetState(ApplicationStates.Home, this);
		}

		/// <summary>
		/// Up goes Home with a slide-from-left transition. The method returns false in every case,
		/// including the one it handles.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);

					ApplicationManager.SetState(ApplicationStates.Home, this);
					return false;

				default:
					break;
			}

			return false;
		}

		/// <summary>
		/// base.OnBackPressed is never called, so the activity does not finish on its own; leaving
		/// the page rests entirely on ApplicationManager.SetState.
		/// </summary>
		public override void OnBackPressed()
		{
			//Cattura tutti i tipi di back
			OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
			ApplicationManager.SetState(ApplicationStates.Home, this);
		}
	}
}
