/*
 * Contact form that sends the user's name, surname, phone, email and message through
 * ContattiRequest. When the user is logged in, name, surname and email are prefilled. After a
 * check for required fields, the request is sent. A successful response shows an alert, and
 * dismissing it navigates up.
 */
using System;
using Android.App;
using Android.Widget;
using Android.Content.PM;
using Android.Views;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using EvtaNix.Libs.Shared;
using Android.Support.V4.Graphics.Drawable;
using Android.Graphics;
using EvtaNix.Utils;
using Plugin.Media.Abstractions;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Activity (Label = "Contatti",
		ParentActivity = typeof(MainActivity),
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class ContattiActivity : PageControllerBase
	{
		EditText eName, eSurname, eCell, eMail, eMessage;
		Button btnSend;


		public ContattiActivity()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			SetContentView(Resource.Layout.activityContatti);

			eName = FindViewById<EditText>(Resource.Id.txtName);
			eSurname = FindViewById<EditText>(Resource.Id.txtSurname);
			eCell = FindViewById<EditText>(Resource.Id.txtCell);
			eMail = FindViewById<EditText>(Resource.Id.txtEmail);
			eMessage = FindViewById<EditText>(Resource.Id.txtMessage);
			btnSend = FindViewById<Button>(Resource.Id.btnSend);

			// Only name, surname and email are prefilled; the user must type the phone number and
			// the message.
			if(ApplicationManagerBase.IsLogged)
			{

                eName.Text = ApplicationManagerBase.Nome;
				eSurname.Text = ApplicationManagerBase.Cognome;
				eMail.Text = ApplicationManagerBase.EMail;
			}
			SetToolBar(false);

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
			
		void BtnSend_Click(object sender, EventArgs e)
		{
			// Email, message and phone are required, while name and surname may be empty. The
			// alert has an empty tag, so dismissing it keeps the form open.
			if(string.IsNullOrEmpty(eMail.Text) || string.IsNullOrEmpty(eMessage.Text) || string.IsNullOrEmpty(eCell.Text))
			{
				ShowAlert(GetString(Resource.String.errore_campi_vuoti), string.Empty);
				return;
			}
			// The type argument does not matter here: this SendData override ignores T and always
			// sends the contact request.
			SendData<WSScontrino>();
		}

		public override void SendData<T>()
		{
			base.SendData<T>();
			// The field texts are passed as typed; no check beyond the emptiness test above is
			// applied.
			ApplicationManagerBase.ContattiRequest(eName.Text, eSurname.Text, eCell.Text, eMail.Text, eMessage.Text, this);
		}

		public override void ResponseSuccess(IWSInfoEntity response, bool hideLoader = true)
		{
			base.ResponseSuccess(response, hideLoader);

			// Any successful response shows the success alert; its type is not checked.
			ShowAlert(GetString(Resource.String.contattiSuccess), "contatti");
		}
		public override void OnAlertDismiss(string tag)
		{
			base.OnAlertDismiss(tag);
			// Only the success alert leads back; other alerts leave the form open.
			if (tag == "contatti")
			{
				NavigateUpTo(this.Intent);
			}
		}
	}
}
