/*
 * Screen shown when the service is unavailable: it only sets its layout, and its empty
 * OnBackPressed keeps the back key from leaving it.
 */
using Android.App;
using Android.Widget;
using Android.Content.PM;
using EvtaNix.Libs.Shared;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Activity(Label = "Servizio non disponibile",
		ParentActivity = typeof(MainActivity),
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class NoServiceActivity : PageControllerBase
	{
		public NoServiceActivity()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			SetContentView(Resource.Layout.activityNoService);
		}

		public override void OnBackPressed()
		{
		}
	}
}
