/*
 * Asks how many plays the current receipt covers, validates the number and stores it in
 * curScontrino.giocateTotali before moving to the code screen. With no current receipt, the screen
 * redirects to Home as soon as it starts. The Next button, the toolbar action and the keyboard's
 * Done key share one validation path.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using EvtaNix.Libs.Shared;
using EvtaNix.Utils;
using EvtaNix.Zensarel.Concorso;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    [Activity(Label = "Gioca", ParentActivity = typeof(DataScontrinoActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class GiocateActivity : PageControllerBase
    {
        private EditText eGiocate;
        private FrameLayout btnAvanti;

        public GiocateActivity() : base() { }

        #region OnEvent Controller Methods

        public override void Initialize()
        {
            base.Initialize();
            SetContentView(Resource.Layout.GiocateView);
            SetToolBar(true, "AVANTI");

            // The views are looked up before the receipt check, so the fields are assigned even on
            // the redirect path.
            this.eGiocate = this.FindViewById<EditText>(Resource.Id.eGiocate);
            this.btnAvanti = this.FindViewById<FrameLayout>(Resource.Id.btnAvanti);


            if (ConcorsoApp.concorsoManager.curScontrino == null)
            {
                ApplicationManager.SetState(Libs.Shared.ApplicationStates.Home, this);
                return;
            }


            // A stored count is shown only when it is positive, so a receipt with zero plays opens
            // with an empty field.
            if (ConcorsoApp.concorsoManager.curScontrino != null && ConcorsoApp.concorsoManager.curScontrino.giocateTotali > 0)
                this.eGiocate.Text = ConcorsoApp.concorsoManager.curScontrino.giocateTotali.ToString();
        }

        public override void UpdateLayout()
        {
            base.UpdateLayout();

            this.eGiocate.RequestFocus();
            this.Window.SetSoftInputMode(SoftInput.StateVisible | SoftInput.AdjustResize);
        }

        public override void DisposeEx(bool dismissController)
        {
            eGiocate = null;
            btnAvanti = null;

            base.DisposeEx(dismissController);
        }
        public override void SetEvents()
        {
            base.SetEvents();
            this.btnAvanti.Click += BtnAvanti_Click;
            this.eGiocate.EditorAction += Edit_EditorAction;
        }
        public override void UnsetEvents()
        {
            base.UnsetEvents();
            this.btnAvanti.Click -= BtnAvanti_Click;
            this.eGiocate.EditorAction -= Edit_EditorAction;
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
        /// Empty or non-integer text, for example "abc", gets the generic error. "0" passes that
        /// check but is stopped by the zero check. "3" sets giocateTotali to 3 and opens the code
        /// screen.
        /// </summary>
        void BtnAvanti_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.eGiocate.Text) || !ValidateUtils.isValidInteger(this.eGiocate.Text))
            {
                ShowAlert(GetString(Resource.String.msgErrCodice), string.Empty);
                return;
            }

            if (int.Parse(this.eGiocate.Text) == 0)
            {
                ShowAlert(GetString(Resource.String.msgGiocateZero), string.Empty);
                return;
            }

            // The receipt is checked again after input validation. If it is missing, the
            // scontrino-tagged alert leads back to Home when dismissed.
            if (ConcorsoApp.concorsoManager.curScontrino != null)
            {
                ConcorsoApp.concorsoManager.curScontrino.giocateTotali = int.Parse(this.eGiocate.Text);

                ApplicationManager.SetState(Libs.Shared.ApplicationStates.Codici, this);
            }
            else
            {
                ShowAlert(GetString(Resource.String.msgNoScontrino), "scontrino");
                return;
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
        /// Only the scontrino-tagged alert navigates; input errors leave the user on this screen.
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
