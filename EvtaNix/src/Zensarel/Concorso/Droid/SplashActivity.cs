/*
 * Acts as the launcher activity with the splash theme. On Initialize it moves straight to Home,
 * passing toInit=true, with a fade transition. Because of NoHistory, it is not kept on the back
 * stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Activity(Label = "GrattApp", MainLauncher = true, Icon = "@mipmap/icon", Theme = "@style/SplashTheme", NoHistory = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class SplashActivity : PageControllerBase
	{		
		public SplashActivity() : base()
		{
		}

		#region Properties

		/// <summary>
		/// The overriding auto-property starts false unless something sets it.
		/// </summary>
		protected override bool EnableLoadSaveConcorso
		{
			get;
			set;
		}

		#endregion

		public override void Initialize()
		{
			base.Initialize();

			Bundle extras = new Bundle();
			extras.PutBoolean("toInit", true);

			ApplicationManager.SetState(EvtaNix.Libs.Shared.ApplicationStates.Home, this, extras);

			// The fade applies to the activity change that SetState has just started.
			this.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
		}
	}
}
