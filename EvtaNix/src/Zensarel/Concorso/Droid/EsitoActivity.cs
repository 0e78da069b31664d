/*
 * Shows the win screen as a dialog fragment. A prize name and a value, formatted as whole euros,
 * appear on three labels together with the fixed text "HAI VINTO". The labels grow from zero scale
 * into a flipped, tilted pose while music plays and a spawner works on the stars layout across the
 * whole display. The end button stays invisible and disabled until a five-second countdown timer
 * finishes and fades it in, and tapping it raises OnTerminate for the host. The two prize values
 * move under the same bundle keys through NewInstance, SetVars and SaveVars, and DisposeEx stops
 * the timer, the animations, the spawner and the music.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Views.Animations;
using Grantland.Widget;
using EvtaNix.Utils;
using System.Globalization;

using EvtaNix.Libs.Shared;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class EsitoActivity : BaseDialogFragment
	{
		public System.EventHandler OnTerminate { get; set; }

		public const string B_VALOREPREMIO = "valorePremio";
		public const string B_PREMIO = "premio";

		/// <summary>
		/// Stores the prize name and value in Arguments under B_PREMIO and B_VALOREPREMIO. SetVars
		/// reads these same keys and SaveVars writes them back.
		/// </summary>
		public static EsitoActivity NewInstance(string premio, int valorePremio)
		{
			EsitoActivity fragment = new EsitoActivity { Arguments = new Bundle() };
			fragment.Arguments.PutString(B_PREMIO, premio);
			fragment.Arguments.PutInt(B_VALOREPREMIO, valorePremio);

			return fragment;
		}

		public EsitoActivity()
		{

		}

		AutofitTextView lblNomePremio;
		AutofitTextView lblValorePremio;
		AutofitTextView lblHaiVinto;

		Button btnFine;

		RelativeLayout starsLayout;

		RotateAnimation rotateAnimation;
		TranslateAnimation backElementsAnimation;
		TranslateAnimation frontElementsAnimation;

		string premio;
		int valorePremio;

		MyCountDownTimer timeoutTimer;

		SpawnerManager spawnerManager;
		TSpawnDelegate spawnDelegate;

		PageControllerBase ownerController;

		public override void Initialize()
		{
			base.Initialize();

			Cancelable = false;
			SetStyle((int)DialogFragmentStyle.Normal, Resource.Style.LoadingDialogStyle);
		}

		/// <summary>
		/// Releases things in a fixed order. The spawner manager goes before its delegate, and the
		/// removal handler is detached before the delegate is disposed, so no removal can reach a
		/// released manager. The timer is cancelled before disposal, so a pending OnFinish cannot
		/// run and touch the cleared button.
		/// </summary>
		public override void DisposeEx(bool dismissController)
		{
			ownerController = null;

			//Spawner
			if (spawnerManager != null)
			{
				spawnerManager.DisposeEx();
				spawnerManager = null;
			}

			if (spawnDelegate != null)
			{
				spawnDelegate.OnRemoveSpawn -= SpawnDelegate_OnRemoveSpawn;
				spawnDelegate.DisposeEx();
			}
			spawnDelegate = null;

			if (timeoutTimer != null)
			{
				timeoutTimer.Cancel();
				timeoutTimer.DisposeEx();
				timeoutTimer = null;
			}

			if (rotateAnimation != null)
			{
				rotateAnimation.Dispose();
				rotateAnimation = null;
			}

			if (frontElementsAnimation != null)
			{
				frontElementsAnimation.Dispose();
				frontElementsAnimation = null;
			}

			if (backElementsAnimation != null)
			{
				backElementsAnimation.Dispose();
				backElementsAnimation = null;
			}

			lblNomePremio = null;
			lblValorePremio = null;
			lblHaiVinto = null;

			starsLayout = null;

			btnFine = null;

			// The music started in OnActivityCreated goes through the shared application audio
			// manager, so it has to be stopped here explicitly.
			ConcorsoApp.audioManager.StopSound();

			base.DisposeEx(dismissController);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.esito_fragment, container, false);
		}


		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			//Widget access

			lblNomePremio = view.FindViewById<AutofitTextView>(Resource.Id.lblNomePremio);
			lblValorePremio = view.FindViewById<AutofitTextView>(Resource.Id.lblValorePremio);
			lblHaiVinto = view.FindViewById<AutofitTextView>(Resource.Id.lblHaiVinto);

			btnFine = view.FindViewById<Button>(Resource.Id.btnFine);

			starsLayout = view.FindViewById<RelativeLayout>(Resource.Id.starsLayout);

			// The end button starts transparent and disabled. Only ShowBtnFine, called when the
			// timer finishes, reveals and enables it.
			btnFine.Alpha = 0;
			btnFine.Enabled = false;

			//Settings Label

			lblHaiVinto.Text = " HAI VINTO ";
			lblNomePremio.Text = " " + premio.ToUpper() + " ";
			// Formatting with it-IT and C0 gives whole euros with dot grouping, so 1500 becomes
			// "1.500 €". Spaces are padded on both sides like the other labels.
			lblValorePremio.Text = " " + valorePremio.ToString("C0", CultureInfo.CreateSpecificCulture("it-IT")) + " ";

			// A rotation of 171 combined with the later scale of -1 on both axes, itself a
			// 180-degree turn, leaves the text upright at 351 degrees, tilted 9 degrees
			// counterclockwise.
			lblNomePremio.Rotation = 171;
			lblValorePremio.Rotation = 171;
			lblHaiVinto.Rotation = 171;

			// Zero scale hides the labels so the Animate calls below can grow them into place.
			lblNomePremio.ScaleX = 0;
			lblNomePremio.ScaleY = 0;
			lblValorePremio.ScaleX = 0;
			lblValorePremio.ScaleY = 0;
			lblHaiVinto.ScaleX = 0;
			lblHaiVinto.ScaleY = 0;


			lblValorePremio.Precision = 1;

			// This is a single five-second countdown. The interval equals the duration, so only
			// OnFinish does any work.
			timeoutTimer = new MyCountDownTimer(this, 5000, 5000);
			timeoutTimer.Start();

			// Animating to -1 rather than 1 grows the labels from nothing straight into the
			// flipped pose that completes the tilt.
			lblNomePremio.Animate().ScaleX(-1).ScaleY(-1);
			lblValorePremio.Animate().ScaleX(-1).ScaleY(-1);
			lblHaiVinto.Animate().ScaleX(-1).ScaleY(-1);

		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			// The owner supplies display sizes and is handed to the spawn delegate. Fragments get
			// OnActivityCreated after OnViewCreated, so starsLayout has already been found by this
			// point.
			ownerController = Activity as PageControllerBase;

			//Musica
			using (var assetFileDescriptor = Activity.Assets.OpenFd("Audio/Rhythm_in_Alabama.mp3"))
			{
				ConcorsoApp.audioManager.StartPlayerFromAssets(assetFileDescriptor, true, true);
				assetFileDescriptor.Close();
			}

			//Avvia per 5 secondi
			spawnDelegate = new TSpawnDelegate(ownerController, starsLayout);
			spawnDelegate.OnRemoveSpawn += SpawnDelegate_OnRemoveSpawn;

			spawnerManager = new SpawnerManager(spawnDelegate);

			//Parti
			var area = new TRect(0, 0, ownerController.DisplayWidth, ownerController.DisplayHeight);
			// Both bounds are density-independent values converted to pixels, so on a density of 2
			// the range becomes 20 to 128.
			var range = new TRange(10 * Activity.Application.Resources.DisplayMetrics.Density, 64 * Activity.Application.Resources.DisplayMetrics.Density);

			spawnerManager.Spawn(area, 20, range);

		}

		public override void SetEvents()
		{
			base.SetEvents();

			if (btnFine != null)
				btnFine.Click += BtnFine_Click;

			if (lblNomePremio != null)
				lblNomePremio.AutofitHelper.TextSizeChange += AutofitHelper_TextSizeChange;

		}

		public override void UnsetEvents()
		{
			base.UnsetEvents();

			if (btnFine != null)
				btnFine.Click -= BtnFine_Click;

			if (lblNomePremio != null)
				lblNomePremio.AutofitHelper.TextSizeChange -= AutofitHelper_TextSizeChange;
		}

		/// <summary>
		/// The delegate reports a spawn to drop, and removal goes through the manager that created
		/// it.
		/// </summary>
		void SpawnDelegate_OnRemoveSpawn(object sender, SpawnerManager.SpawnerManagerEventArgs e)
		{
			spawnerManager.RemoveSpawn(e.spawnToRemove);
		}

		void AutofitHelper_TextSizeChange(object sender, AutofitHelper.TextSizeChangeEventArgs e)
		{
		}

		public override void StartAnimations()
		{
			base.StartAnimations();
		}

		/// <summary>
		/// Only raises OnTerminate. Closing the dialog or navigating is left to the subscriber.
		/// </summary>
		void BtnFine_Click(object sender, EventArgs e)
		{
			if (OnTerminate != null)
				OnTerminate(this, new EventArgs());
		}

		void ShowBtnFine()
		{

			btnFine.Animate().Alpha(1);

			btnFine.Enabled = true;
		}

		/// <summary>
		/// Reads the two values under the keys that NewInstance and SaveVars use. premio must be
		/// non-null before OnViewCreated calls ToUpper on it.
		/// </summary>
		protected override void SetVars(Bundle savedInstanceState)
		{
			base.SetVars(savedInstanceState);

			premio = savedInstanceState.GetString(B_PREMIO);
			valorePremio = savedInstanceState.GetInt(B_VALOREPREMIO);

		}

		protected override void SaveVars(Bundle outState)
		{
			outState.PutString(B_PREMIO, premio);
			outState.PutInt(B_VALOREPREMIO, valorePremio);

			base.SaveVars(outState);
		}

		private class MyCountDownTimer : CountDownTimer
		{
			EsitoActivity owner;

			public MyCountDownTimer(EsitoActivity owner, long millisInFuture, long interval) : base(millisInFuture, interval)
			{
				this.owner = owner;
			}

			public void DisposeEx()
			{
				owner = null;
				Dispose();
			}

			/// <summary>
			/// Reveals the end button once the countdown ends. owner is still set here because
			/// DisposeEx cancels the timer before clearing it.
			/// </summary>
			public override void OnFinish()
			{
				owner.ShowBtnFine();

				Cancel();
			}

			public override void OnTick(long tick)
			{
			}
		}
	}
}
