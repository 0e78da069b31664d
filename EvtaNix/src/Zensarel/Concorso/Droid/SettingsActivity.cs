/*
 * Runs the settings screen. It shows the app version and offers logout and profile editing, both
 * disabled when no user is logged in. Logout clears the session, then switches to Home with
 * openMenuOnStartUp set to true. Edit profile switches to the EditProfile state.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;
using EvtaNix.Libs.Shared;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Activity(Label = "Impostazioni", ParentActivity=typeof(MainActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class SettingsActivity : PageControllerBase
	{
		private Button btnLogout;
		private Button btnEditProfile;
		private TextView lblVersion;

		public SettingsActivity() : base()
		{
		}

		public override void Initialize()
		{
			base.Initialize();

			SetContentView(Resource.Layout.layoutSettings);
			SetToolBar(false, string.Empty);

			btnLogout = FindViewById<Button>(Resource.Id.btnLogout);
			btnEditProfile = FindViewById<Button>(Resource.Id.btnEditProfile);
			lblVersion = FindViewById<TextView>(Resource.Id.lblVersion);

			// Example: major 1, minor 2, build 3 displays "Versione: 1.2.3".
			lblVersion.Text = "Versione: " + ApplicationManagerBase.MajorVersion + "." + ApplicationManagerBase.MinorVersion + "." + ApplicationManagerBase.BuildVersion;

			// The buttons stay enabled from the layout when a user is logged in. They are disabled
			// only for a logged-out user, and disabled buttons raise no Click.
			if(!ApplicationManagerBase.IsLogged)
			{
				btnLogout.Enabled = false;
				btnEditProfile.Enabled = false;
			}
		}

		public override void DisposeEx(bool dismissController)
		{
			base.DisposeEx(dismissController);
		}

		public override void SetEvents()
		{
			base.SetEvents();

			btnLogout.Click += BtnLogout_Click;
			btnEditProfile.Click += BtnEditProfile_Click;
		}

		public override void UnsetEvents()
		{
			base.UnsetEvents();

			btnLogout.Click -= BtnLogout_Click;
			btnEditProfile.Click -= BtnEditProfile_Click;
		}

		void BtnLogout_Click(object sender, EventArgs e)
		{
			ConcorsoApp.appManager.Logout();

			using (var extras = new Bundle())
			{
				// This flag goes to the Home state along with the state change.
				extras.PutBoolean("openMenuOnStartUp", true);

				ApplicationManager.SetState(ApplicationStates.Home, this, extras);
			}
		}

		void BtnEditProfile_Click(object sender, EventArgs e)
		{
			ApplicationManager.SetState(ApplicationStates.EditProfile, this, null);
		}
	}
}
