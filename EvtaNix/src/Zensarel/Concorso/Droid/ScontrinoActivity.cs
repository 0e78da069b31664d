/*
 * Takes the receipt control code typed into four fields of 4, 4, 3 and 3 characters. Focus moves
 * forward as each field fills, and the keyboard hides when the last one is complete. On Next, Done
 * or the toolbar action, every field is checked for content and minimum length, the four parts are
 * passed to the contest manager, and the receipt-date screen opens. A code already stored on the
 * current receipt is split back into the four fields when the screen starts.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Text;
using Android.Widget;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    [Activity(Label = "Gioca", ParentActivity = typeof(MainActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ScontrinoActivity : PageControllerBase
    {
        private EditText eCod1;
        private EditText eCod2;
        private EditText eCod3;
        private EditText eCod4;
        private FrameLayout btnAvanti;

        public ScontrinoActivity() : base() { }

        #region OnEvent Controller Methods

        public override void Initialize()
        {
            base.Initialize();
            SetContentView(Resource.Layout.ScontrinoView);
            SetToolBar(true, "AVANTI");

            this.eCod1 = this.FindViewById<EditText>(Resource.Id.eCod1);
            this.eCod2 = FindViewById<EditText>(Resource.Id.eCod2);
            this.eCod3 = FindViewById<EditText>(Resource.Id.eCod3);
            this.eCod4 = FindViewById<EditText>(Resource.Id.eCod4);
            this.btnAvanti = this.FindViewById<FrameLayout>(Resource.Id.btnAvanti);

            if (ConcorsoApp.concorsoManager.curScontrino != null)
            {
                try
                {
                    // The stored code is sliced at offsets 0, 4, 8 and 11, covering 14 characters
                    // in all. A shorter or null code throws, and the catch keeps whatever was
                    // already filled. For example, with 10 characters the first two fields get 4
                    // each and the last two stay empty, because Substring(8, 3) needs 11.
                    this.eCod1.Text = ConcorsoApp.concorsoManager.curScontrino.codControllo.Substring(0, 4);
                    this.eCod2.Text = ConcorsoApp.concorsoManager.curScontrino.codControllo.Substring(4, 4);
                    this.eCod3.Text = ConcorsoApp.concorsoManager.curScontrino.codControllo.Substring(8, 3);
                    this.eCod4.Text = ConcorsoApp.concorsoManager.curScontrino.codControllo.Substring(11, 3);
                }
                catch { }
            }

            // Focus and the soft keyboard go to the first field as soon as the screen is built.
            this.eCod1.RequestFocus();
            this.Window.SetSoftInputMode(SoftInput.StateVisible | SoftInput.AdjustResize);
        }

        protected override void BtnAction_Click(object sender, EventArgs e)
        {
            BtnAvanti_Click(null, null);
        }

        public override void DisposeEx(bool dismissController)
        {
            eCod1 = null;
            eCod2 = null;
            eCod3 = null;
            eCod4 = null;
            
            btnAvanti = null;

            base.DisposeEx(dismissController);
        }
        /// <summary>
        /// All four fields share one TextChanged handler and one EditorAction handler, which tell
        /// the fields apart by sender. UnsetEvents must remove exactly the same set.
        /// </summary>
        public override void SetEvents()
        {
            base.SetEvents();
            this.btnAvanti.Click += BtnAvanti_Click;
            this.eCod1.TextChanged += ECod_TextChanged;
            this.eCod2.TextChanged += ECod_TextChanged;
            this.eCod3.TextChanged += ECod_TextChanged;
            this.eCod4.TextChanged += ECod_TextChanged;
            this.eCod4.AfterTextChanged += ECod4_AfterTextChanged;
            this.eCod1.EditorAction += ECod_EditorAction;
            this.eCod2.EditorAction += ECod_EditorAction;
            this.eCod3.EditorAction += ECod_EditorAction;
            this.eCod4.EditorAction += ECod_EditorAction;
        }
        public override void UnsetEvents()
        {
            base.UnsetEvents();
            this.btnAvanti.Click -= BtnAvanti_Click;
            this.eCod1.TextChanged -= ECod_TextChanged;
            this.eCod2.TextChanged -= ECod_TextChanged;
            this.eCod3.TextChanged -= ECod_TextChanged;
            this.eCod4.TextChanged -= ECod_TextChanged;
            this.eCod4.AfterTextChanged -= ECod4_AfterTextChanged;
            this.eCod1.EditorAction -= ECod_EditorAction;
            this.eCod2.EditorAction -= ECod_EditorAction;
            this.eCod3.EditorAction -= ECod_EditorAction;
            this.eCod4.EditorAction -= ECod_EditorAction;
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
        /// Empty fields are reported with ShowMessage. A field that is too short is reported with
        /// ShowAlert after focus has moved to it.
        /// </summary>
        void BtnAvanti_Click(object sender, EventArgs e)
        {
			if (string.IsNullOrEmpty(this.eCod1.Text) || string.IsNullOrEmpty(this.eCod2.Text) || string.IsNullOrEmpty(this.eCod3.Text) || string.IsNullOrEmpty(this.eCod4.Text))
			{
				ShowMessage(GetString(Resource.String.msgErrCodice), null);
				return;
			}
			else
			{
                bool focusOnError = false;
                EditText ViewFocus = null;

                // Only the first short field, in left-to-right order, is flagged. For example, the
                // parts "1234", "12", "1", "123" put focus on the second field. Lengths above the
                // minimum are not rejected here.
                if (this.eCod1.Text.Length < 4)
                {
                    focusOnError = true;
                    ViewFocus = this.eCod1;
                }
                else if (this.eCod2.Text.Length < 4)
                {
                    focusOnError = true;
                    ViewFocus = this.eCod2;
                }
                else if (this.eCod3.Text.Length < 3)
                {
                    focusOnError = true;
                    ViewFocus = this.eCod3;
                }
                else if (this.eCod4.Text.Length < 3)
                {
                    focusOnError = true;
                    ViewFocus = this.eCod4;
                }

                if (focusOnError)
                {
                    // The keyboard mode is set only if the field actually took focus.
                    if (ViewFocus.RequestFocus())
                        this.Window.SetSoftInputMode(SoftInput.StateVisible | SoftInput.AdjustResize);

                    ShowAlert(GetString(Resource.String.msgScontrinoLen), string.Empty);
                    return;
                }

				// The four parts are passed separately; joining them is left to SetScontrinoCod.
				ConcorsoApp.concorsoManager.SetScontrinoCod(this.eCod1.Text, this.eCod2.Text, this.eCod3.Text, this.eCod4.Text);
				ApplicationManager.SetState(Libs.Shared.ApplicationStates.DataScontrino, this);
			}

        }
        /// <summary>
        /// When a field reaches its full length (4, 4, 3), focus jumps to the next field. The
        /// handler runs on every change, so pasting a complete part also advances.
        /// </summary>
        void ECod_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (sender == eCod1)
            {
                if (eCod1.Text.Length == 4)
                    eCod2.RequestFocus();
            }
            else if (sender == eCod2)
            {
                if (eCod2.Text.Length == 4)
                    eCod3.RequestFocus();
            }
            else if (sender == eCod3)
            {
                if (eCod3.Text.Length == 3)
                    eCod4.RequestFocus();
            }
            else if (sender ==eCod4)
            {

            }
        }
        void ECod_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                BtnAvanti_Click(null, null);
            }
        }
        /// <summary>
        /// When the last field holds 3 characters, the keyboard is closed because the code is
        /// complete. The user still confirms with Next or Done.
        /// </summary>
        void ECod4_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            if (this.eCod4.Text.Length == 3)
            {
                var inputManager = this.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
                inputManager.HideSoftInputFromWindow(eCod4.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }

        #endregion
    }
}
