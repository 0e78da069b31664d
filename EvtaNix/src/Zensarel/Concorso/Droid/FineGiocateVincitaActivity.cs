/*
 * Shows the page for a receipt that has wins. It sizes a container so that it fits one row per
 * winning play on the current receipt, then puts into it a prize list fragment built from the
 * prize name and value arrays. SetVars reads those arrays from a bundle, and SaveInstanceState
 * writes them under the same keys. Up, back and the end button all send the app to the Home state
 * through ApplicationManager.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using EvtaNix.Libs.Shared;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Activity(Label = "GrattApp", ParentActivity = typeof(MainActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class FineGiocateVincitaActivity : PageControllerBase
	{
		public const string S_NOMEPREMI = "nomePremi";
		public const string S_VALOREPREMI = "valorePremi";

		public FineGiocateVincitaActivity()
		{

		}

		Button btnFine;

		LinearLayout premiListContainer;

		string[] nomePremi;
		int[] valorePremi;

		GamingPremiListFragment premiListFragment;

		public override void Initialize()
		{
			base.Initialize();

			SetContentView(Resource.Layout.fine_giocate_vincita_page);
			//Ora è accessibile

			btnFine = FindViewById<Button>(Resource.Id.btnFine);
			premiListContainer = FindViewById<LinearLayout>(Resource.Id.premiListContainer);

			//Sgorli le altezze così
			var scontrino = ConcorsoApp.concorsoManager.curScontrino;

			// Heights are in dp. Each winning play adds 48 for the row plus 4 of spacing, and the
			// sum is converted to pixels below; for example, 3 wins give 156 dp, which is 312 px
			// on density 2, and no wins give a height of 0.
			int heightListItem = 48;
			int distHeightItem = 4;

			int finalHeight = 0;

			for (int i = 0; i < scontrino.giocate.Count; i++)
			{
				if (scontrino.giocate[i].vincita)
					finalHeight += heightListItem + distHeightItem;
			}

			//Imposta scorri
			var layoutParams = premiListContainer.LayoutParameters;
			layoutParams.Height = Convert.ToInt32(finalHeight * Application.Resources.DisplayMetrics.Density);

			premiListContainer.LayoutParameters = layoutParams;

			// Looks for a fragment already in the container, so a restored activity reuses it
			// instead of adding a second one. A new fragment is made and put in with Replace only
			// when none is found.
			premiListFragment = SupportFragmentManager.FindFragmentById(Resource.Id.premiListContainer) as GamingPremiListFragment;

			if (premiListFragment == null)
			{
				//Inizializza
				premiListFragment = GamingPremiListFragment.NewInstance(nomePremi, valorePremi);

				//Add  scenarie controller fragment
				var tx = this.SupportFragmentManager.BeginTransaction();
				tx.Replace(Resource.Id.premiListContainer, premiListFragment);

				// Commit changes
				tx.Commit();

			}

			SetToolBar(Resource.Drawable.gratta_btn_toolbar);

		}

		/// <summary>
		/// Releases the prize list fragment and its adapter through the fragment's DisposeEx before
		/// the base teardown.
		/// </summary>
		public override void DisposeEx(bool dismissController)
		{
			btnFine = null;

			if (premiListFragment != null)
			{
				premiListFragment.DisposeEx();
				premiListFragment = null;
			}

			base.DisposeEx(dismissController);
		}

		public override void SetEvents()
		{
			base.SetEvents();

			btnFine.Click += BtnFine_Click;

		}

		public override void UnsetEvents()
		{
			base.UnsetEvents();

			btnFine.Click -= BtnFine_Click;

		}

		protected override void SetVars(Bundle savedInstanceState)
		{
			base.SetVars(savedInstanceState);

			// These arrays feed NewInstance in Initialize. If the bundle lacks them they stay
			// null, and the fragment then builds an empty list.
			nomePremi = savedInstanceState.GetStringArray(S_NOMEPREMI);
			valorePremi = savedInstanceState.GetIntArray(S_VALOREPREMI);

		}

		protected override void SaveInstanceState(Bundle outState)
		{
			outState.PutStringArray(S_NOMEPREMI, nomePremi);
			outState.PutIntArray(S_VALOREPREMI, valorePremi);

			base.SaveInstanceState(outState);
		}

		/// <summary>
		/// Handled like the back key: Up goes Home with a slide-from-left transition and returns
		/// false.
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
		/// base.OnBackPressed is not called, so navigation rests on ApplicationManager alone.
		/// </summary>
		public override void OnBackPressed()
		{
			//Cattura tutti i tipi di back
			OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
			ApplicationManager.SetState(ApplicationStates.Home, this);
		}

		void BtnFine_Click(object sender, EventArgs e)
		{
			ApplicationManager.SetState(ApplicationStates.Home, this);
		}
	}
}
