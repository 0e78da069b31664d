/*
 * Runs the password recovery screen. Send rejects an empty email field; otherwise the base
 * SendData shows the loader and a recovery request goes out with this activity as the response
 * target. A success shows an alert tagged "RecuperaPassword", and dismissing an alert with that
 * tag navigates back up to the parent login activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using EvtaNix.Libs.Shared;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	/// <summary>
	/// Password recovery view.
	/// </summary>
	[Activity(Label = "Recupera Password", ParentActivity=typeof(LoginActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class RecuperaPasswordActivity : PageControllerBase
	{
		Button btnSend;
		EditText eMail;

		#region Constructor

		public RecuperaPasswordActivity() : base()
		{
		}

		#endregion

		public override void Initialize()
		{
			base.Initialize();

			SetContentView(Resource.Layout.layoutRecupero);
			SetToolBar(false, string.Empty);

			eMail = FindViewById<EditText>(Resource.Id.resetmail_edit);
			btnSend = FindViewById<Button>(Resource.Id.reset_button);
		}

		public override void DisposeEx(bool dismissController)
		{
			base.DisposeEx(dismissController);
		}

		public override void SetEvents()
		{
			base.SetEvents();

			btnSend.Click += BtnSend_Click;
		}

		public override void UnsetEvents()
		{
			base.UnsetEvents();
			btnSend.Click -= BtnSend_Click;
		}

		public override void SendData<T>()
		{
			base.SendData<T>();

			// Only this response type starts the request.
			if (typeof(T) == typeof(EvtaNix.bl.WSRecuperaPassword))
			{
				ApplicationManagerBase.RecuperaPasswordRequest(eMail.Text, this);
			}
		}

		public override void ResponseSuccess(EvtaNix.bl.contracts.IWSInfoEntity response, bool hideLoader = true)
		{
			base.ResponseSuccess(response, hideLoader);

			if(response is EvtaNix.bl.WSRecuperaPassword)
			{
				// The tag lets OnAlertDismiss tell this alert apart from the empty-field alert.
				ShowAlert(GetString(Resource.String.recupero_ok), "RecuperaPassword");
			}
		}

		public override void OnAlertDismiss(string tag)
		{
			// Any other tag, such as the empty one used for the empty-field alert, leaves the user
			// on this screen.
			switch (tag)
			{
				case "RecuperaPassword":
					NavigateUpTo(ParentActivityIntent);
					break;
			}
		}

		#region Events

		void BtnSend_Click(object sender, EventArgs e)
		{
			// Only emptiness is checked here.
			if (string.IsNullOrEmpty(eMail.Text))
			{
				ShowAlert(GetString(Resource.String.campi_obbligatori), string.Empty);
			}
			else
			{
				SendData<EvtaNix.bl.WSRecuperaPassword>();
			}
		}

		#endregion
	}
}
