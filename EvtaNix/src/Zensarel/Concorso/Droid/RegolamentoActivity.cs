/*
 * Shows the contest rules as HTML inside a TPrivacyView fragment. The text is cached in
 * ConcorsoManager.TestoRegolamento. When the cache is empty, Initialize requests the text, but
 * only if a rules link is known. StringResponseSuccess stores the reply and renders it, so later
 * visits skip the request. Failures end in alerts whose tags decide where the user goes:
 * "Regolamento" navigates up and "link" returns Home. Continue also returns Home.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using EvtaNix.Libs.Shared;
using Android.Views;
using Android.Graphics;
using Android.Support.V4.App;
using EvtaNix.bl;
using EvtaNix.bl.contracts;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Activity(Label = "Regolamento",
		ParentActivity = typeof(MainActivity),
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class RegolamentoActivity : PageControllerBase
	{
		TPrivacyView privacyViewFragment;
		Button btnContinue;

		public RegolamentoActivity()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			SetContentView(Resource.Layout.activityRegolamento);
			SetToolBar(false);
			btnContinue = FindViewById<Button>(Resource.Id.btnContinue);

			// A null or empty cache triggers the download; otherwise the cached text is shown at
			// once.
			if(string.IsNullOrEmpty(ConcorsoManager.TestoRegolamento))
			{
				SendData<WSRegolamentoLink>();
			}
			else
			{
				ShowRegolamento();
			}
		}

		public override void DisposeEx(bool dismissController)
		{
			privacyViewFragment = null;
			btnContinue = null;
			base.DisposeEx(dismissController);
		}

		public override void SetEvents()
		{
			base.SetEvents();
			btnContinue.Click += BtnContinue_Click;
		}

		public override void UnsetEvents()
		{
			base.UnsetEvents();
			btnContinue.Click -= BtnContinue_Click;
		}

		protected override void SetVars(Android.OS.Bundle savedInstanceState)
		{
			base.SetVars(savedInstanceState);
		}

		protected override void SaveInstanceState(Android.OS.Bundle outState)
		{
			base.SaveInstanceState(outState);
		}

		void BtnContinue_Click(object sender, EventArgs e)
		{
			ApplicationManager.SetState(ApplicationStates.Home, this);
		}

		public override void SendData<T>()
		{
			base.SendData<T>();
			if(typeof(T) == typeof(WSRegolamentoLink))
			{
				// Without a link no request is sent, so the loader is hidden here and the "link"
				// alert sends the user Home.
				if(!string.IsNullOrEmpty(ConcorsoManager.linkRegolamento))
				{ 
					ApplicationManagerBase.TestoRegolamentoRequest(this);
				}
				else
				{
					HideLoader();
					ShowAlert(GetString(Resource.String.errore_generico), "link");
					return;
				}
			}
		}

		public override void StringResponseSuccess<T>(string response)
		{
			base.StringResponseSuccess<T>(response);
			// Caching the reply lets later openings of this screen render without a request.
			ConcorsoManager.TestoRegolamento = response;
			ShowRegolamento();
		}

		public override void ResponseError<T>(WSErrorModel error, bool showError = true, string tag = "")
		{
			// A null error is replaced so that its message can be set below.
			if(error == null)
			{
				error = new WSErrorModel();
			}

			// For the rules request the server message is replaced by a generic one, and the tag
			// is set so that dismissing the alert navigates up.
			if(typeof(T) == typeof(WSRegolamentoLink))
			{
				error.message = GetString(Resource.String.errore_generico);
				tag = "Regolamento";
			}
			base.ResponseError<T>(error, showError, tag);
		}

		public override void OnAlertDismiss(string tag)
		{
			base.OnAlertDismiss(tag);
			switch (tag)
			{
				case "Regolamento":
					NavigateUpTo(this.Intent);
					break;
				
				case "link":
					ApplicationManager.SetState(Libs.Shared.ApplicationStates.Home, this);
					break;
			}
		}
			
		//PRIVATE

		void ShowRegolamento()
		{
			string paragraphStyle = "font-size:16.0px;";

			// Wraps the rules body in a UTF-8 HTML page whose paragraph has fixed padding, colors,
			// justification and a 16px Arial font.
			string startText = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><html><head><meta http-equiv=\"content-type\" content=\"text/html; charset=utf-8\" /></head><body><div><p style=\"padding:20px 20px 20px 20px; background-color:#EFEFEF; color:#004d97; text-align:justify; " + paragraphStyle + " font-family:Arial\">";
			string endText = "</body></html>";

			var body = ConcorsoManager.TestoRegolamento;

			// Reuses a fragment already in the container, for example one restored after rotation,
			// and creates and commits a new one only when none is found.
			privacyViewFragment = SupportFragmentManager.FindFragmentById(Resource.Id.privacyViewFragment) as TPrivacyView;

			if(privacyViewFragment == null)
			{
				privacyViewFragment = new TPrivacyView();
				var transaction = SupportFragmentManager.BeginTransaction();
				transaction.Replace(Resource.Id.privacyViewFragment, privacyViewFragment);
				transaction.Commit();
			}

			// Commit is asynchronous, so these properties are set on the fragment object, possibly
			// before its view exists.
			privacyViewFragment.HtmlText = startText + body + endText;
			privacyViewFragment.EnableCheckBox = false;
		}
	}
}
