/*
 * Collects the prize code for the current receipt, checks it locally and then with the server, and
 * on success moves on to the summary screen. Initialize prefills the field from
 * curScontrino.codPremio. The Next button, the toolbar action and the keyboard's Done key all run
 * the same checks. The code is saved on the receipt only after the server's validation succeeds.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    [Activity(Label = "Gioca", ParentActivity = typeof(GiocateActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CodiciActivity : PageControllerBase
    {
        private EditText eCod1;
        private FrameLayout btnAvanti;

        public CodiciActivity() : base() { }

        #region OnEvent Controller Methods

        public override void Initialize()
        {
            base.Initialize();
            SetContentView(Resource.Layout.CodiciView);
            SetToolBar(true, "AVANTI");

            this.eCod1 = this.FindViewById<EditText>(Resource.Id.eCod1);
            this.btnAvanti = this.FindViewById<FrameLayout>(Resource.Id.btnAvanti);

            // Prefills a code already stored on the receipt.
            if (ConcorsoApp.concorsoManager.curScontrino != null)
            {
                this.eCod1.Text = ConcorsoApp.concorsoManager.curScontrino.codPremio;
            }
        }

        public override void DisposeEx(bool dismissController)
        {
            eCod1 = null;

            btnAvanti = null;

            base.DisposeEx(dismissController);
        }
        public override void UpdateLayout()
        {
            base.UpdateLayout();

            this.eCod1.RequestFocus();
            this.Window.SetSoftInputMode(SoftInput.StateVisible | SoftInput.AdjustResize);
        }
        public override void SetEvents()
        {
            base.SetEvents();
            this.btnAvanti.Click += BtnAvanti_Click;
            this.eCod1.EditorAction += Edit_EditorAction;
        }
        public override void UnsetEvents()
        {
            base.UnsetEvents();
            this.btnAvanti.Click -= BtnAvanti_Click;
            this.eCod1.EditorAction -= Edit_EditorAction;
        }
        protected override void SetVars(Bundle savedInstanceState)
        {
            base.SetVars(savedInstanceState);
        }
        protected override void SaveInstanceState(Bundle outState)
        {
            base.SaveInstanceState(outState);
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// The checks run in order: a receipt is present, the field is not empty, and the length is
        /// 4 or 5. The first failure shows its alert and stops. A missing receipt uses the tag
        /// scontrino, so dismissing that alert returns to Home.
        /// </summary>
        void BtnAvanti_Click(object sender, EventArgs e)
        {
            if (ConcorsoApp.concorsoManager.curScontrino == null)
            {
                ShowAlert(GetString(Resource.String.msgNoScontrino), "scontrino");
                return;
            }

            if (string.IsNullOrEmpty(this.eCod1.Text))
            {
                ShowAlert(GetString(Resource.String.msgErrCodice), string.Empty);
                return;
            }

            // Only the length is checked here. For example, "1234" and "12345" pass, while "123"
            // and "123456" get the length alert.
            if (this.eCod1.Text.Length != 4 && this.eCod1.Text.Length != 5)
            {
                ShowAlert(GetString(Resource.String.msgPremioLen), string.Empty);
                return;
            }

            SendData<bl.WSValidazioneDati>();
        }

        /// <summary>
        /// Base handling runs first. Only a WSValidazioneDati request sends the receipt's total
        /// plays together with the typed code.
        /// </summary>
        public override void SendData<T>()
        {
            base.SendData<T>();

            if (typeof(T) == typeof(bl.WSValidazioneDati))
            {
                Libs.Shared.ApplicationManagerBase.ValidazioneDatiRequest(null, null, ConcorsoApp.concorsoManager.curScontrino.giocateTotali, this.eCod1.Text, this);
            }
        }

        public override void ResponseSuccess(bl.contracts.IWSInfoEntity response, bool hideLoader = true)
        {
            base.ResponseSuccess(response, hideLoader);

            // The field is read again here, so the stored code is whatever the field holds when
            // the response arrives.
            if (response is bl.WSValidazioneDati)
            {
                ConcorsoApp.concorsoManager.curScontrino.codPremio = this.eCod1.Text;
                ApplicationManager.SetState(Libs.Shared.ApplicationStates.Riepilogo, this);
            }
        }

        void Edit_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                BtnAvanti_Click(null, null);
            }
        }

        protected override void BtnAction_Click(object sender, EventArgs e)
        {
            BtnAvanti_Click(null, null);
        }
        /// <summary>
        /// Only the missing-receipt alert, tagged scontrino, sends the user back to Home; other
        /// alerts just close.
        /// </summary>
        public override void OnAlertDismiss(string tag)
        {
            base.OnAlertDismiss(tag);

            if (tag == "scontrino")
                ApplicationManager.SetState(Libs.Shared.ApplicationStates.Home, this);
        }
        #endregion
    }
}
