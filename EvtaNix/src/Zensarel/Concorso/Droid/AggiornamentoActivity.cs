/*
 * Shows an update prompt with a button that opens the download URL and a skip button. A flag read
 * from the saved-state bundle decides whether skipping is allowed: SetVars reads it under
 * S_OBBLIGATORIO, Initialize hides the skip button when it is set, and SaveInstanceState writes it
 * back under the same key. The back key is swallowed.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Media;
using Android.Graphics;
using EvtaNix.Libs.Shared;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Activity(Label = "Aggiornamento",
		ParentActivity = typeof(MainActivity),
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class AggiornamentoActivity : PageControllerBase
	{
		/// <summary>
		/// Bundle key for the mandatory-update flag, used both when reading and when writing saved
		/// state.
		/// </summary>
		public const string S_OBBLIGATORIO = "obbligatorio";

		Button btnUpdate;
		Button btnIgnora;

		bool aggiornamentoObbligatorio;

		public AggiornamentoActivity()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			SetContentView(Resource.Layout.activityAggiornamento);

			btnUpdate = FindViewById<Button>(Resource.Id.btnUpdate);
			btnIgnora = FindViewById<Button>(Resource.Id.btnIgnora);

			// Depends on SetVars having filled the field; while it is unset the field is false and
			// the skip button stays visible.
			if(aggiornamentoObbligatorio)
			{
				btnIgnora.Visibility = ViewStates.Gone;
			}
		}

		public override void SetEvents()
		{
			base.SetEvents();
			btnUpdate.Click += BtnUpdate_Click;
			btnIgnora.Click += BtnIgnora_Click;
		}

		public override void UnsetEvents()
		{
			base.UnsetEvents();
			btnUpdate.Click -= BtnUpdate_Click;
			btnIgnora.Click -= BtnIgnora_Click;
		}

		protected override void SetVars(Bundle savedInstanceState)
		{
			base.SetVars(savedInstanceState);
			// GetBoolean yields false when the key is absent, so a missing key means the update is
			// optional.
			aggiornamentoObbligatorio = savedInstanceState.GetBoolean(S_OBBLIGATORIO);
		}

		protected override void SaveInstanceState(Bundle outState)
		{
			outState.PutBoolean(S_OBBLIGATORIO, aggiornamentoObbligatorio);
			base.SaveInstanceState(outState);
		}

		/// <summary>
		/// Empty override: the back key does nothing, so the user leaves only through one of the
		/// two buttons.
		/// </summary>
		public override void OnBackPressed()
		{
		}

		public override void DisposeEx(bool dismissController)
		{
			base.DisposeEx(dismissController);
		}

		void BtnUpdate_Click(object sender, EventArgs e)
		{
			var uri =  Android.Net.Uri.Parse(ApplicationManagerBase.DownloadUrl);

			// ACTION_VIEW lets the system choose which app opens the download URI.
			var intent = new Intent(Intent.ActionView, uri);
			StartActivity(intent);
		}

		void BtnIgnora_Click(object sender, EventArgs e)
		{
			NavigateUpTo(this.Intent);
		}
	}
}
