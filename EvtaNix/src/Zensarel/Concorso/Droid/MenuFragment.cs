/*
 * Side menu fragment. It inflates menu_layout, looks up its buttons and embeds a ProfileFragment
 * in profile_container through the child fragment manager. Click handlers are attached in OnResume
 * and detached in OnPause, so they fire only while the menu is resumed. Most handlers close the
 * menu through MainActivity and then call ApplicationManager.SetState, some only after checking
 * the login state or a link from ConcorsoManager. OnResume and OnPause use the fields set in
 * OnViewCreated, so the view must exist before the first resume.
 */
using System;
using Android.Content;
using Android.OS;

using Android.Views;
using Android.Widget;
using Android.Support.V4.App;

using EvtaNix.bl;
using EvtaNix.Libs.Shared;


namespace EvtaNix.Zensarel.Concorso.Droid
{
    /// <summary>
    /// Side menu. It hosts ProfileFragment and turns each button into an application state change.
    /// </summary>
    public class MenuFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Root of the menu view. Its Click handler closes the menu when the user taps outside the
        /// buttons.
        /// </summary>
        LinearLayout menuLayout;
        LinearLayout profileContainer;

        /// <summary>
        /// Kept so the menu can wire OnLoginPressed and push the login flag in UpdateProfile.
        /// </summary>
        ProfileFragment profileFragment;
        Button btnPlay;
        Button btnGiocate;
        Button btnSettings;
        Button btnContattaci;
        Button btnRegolamento;
        Button btnPrivacy;
        Button btnPremi;
        
        public MenuFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.menu_layout, container, false);
        }

        /// <summary>
        /// The lookups here fill every field that OnResume and OnPause use to attach and detach
        /// handlers.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            menuLayout = view.FindViewById<LinearLayout>(Resource.Id.menu_layout);
            profileContainer = view.FindViewById<LinearLayout>(Resource.Id.profile_container);

            btnPlay = view.FindViewById<Button>(Resource.Id.btn_play);
            btnGiocate = view.FindViewById<Button>(Resource.Id.btn_giocate);
            btnSettings = view.FindViewById<Button>(Resource.Id.btn_settings);
            btnContattaci = view.FindViewById<Button>(Resource.Id.btn_contattaci);
            btnRegolamento = view.FindViewById<Button>(Resource.Id.btn_regolamento);
            btnPrivacy = view.FindViewById<Button>(Resource.Id.btn_privacy);
            btnPremi = view.FindViewById<Button>(Resource.Id.btn_premi);

            // A clickable root consumes taps on empty menu area and raises Click, which
            // MenuLayout_Click turns into CloseMenu.
            menuLayout.Clickable = true;

            // Reuses a ProfileFragment already restored by the fragment manager, so re-creation
            // does not stack duplicates.
            var fm = ChildFragmentManager;
            // A fragment already added to this container, for example one restored after
            // re-creation, is found by the container ID.
            profileFragment = fm.FindFragmentById(Resource.Id.profile_container) as ProfileFragment;
            if (profileFragment == null)
            {
                profileFragment = new ProfileFragment();
                // Replace empties the container before adding, so only this ProfileFragment is
                // left in it.
                var ft = fm.BeginTransaction();
                ft.Replace(Resource.Id.profile_container, profileFragment);
                ft.Commit();
            }
        }

        /// <summary>
        /// Each resume adds one handler per button, and the matching OnPause removes it again. This
        /// keeps a handler from being attached twice.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            menuLayout.Click += MenuLayout_Click;
            btnPlay.Click += BtnPlay_Click;
            btnGiocate.Click += BtnGiocate_Click;
            btnSettings.Click += BtnSettings_Click;
            btnContattaci.Click += BtnContattaci_Click;
            btnRegolamento.Click += BtnRegolamento_Click;
            btnPrivacy.Click += BtnPrivacy_Click;
            btnPremi.Click += BtnPremi_Click; ;

            // profileFragment is null only after DisposeEx. Otherwise the login event is wired
            // only while this menu is resumed.
            if (profileFragment != null)
            {
                profileFragment.OnLoginPressed += ProfileFragment_OnLoginPressed;
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            menuLayout.Click -= MenuLayout_Click;
            btnPlay.Click -= BtnPlay_Click;
            btnGiocate.Click -= BtnGiocate_Click;
            btnSettings.Click -= BtnSettings_Click;
            btnContattaci.Click -= BtnContattaci_Click;
            btnRegolamento.Click -= BtnRegolamento_Click;
            btnPrivacy.Click -= BtnPrivacy_Click;
            btnPremi.Click -= BtnPremi_Click;

            if (profileFragment != null)
            {
                profileFragment.OnLoginPressed -= ProfileFragment_OnLoginPressed;
            }
        }

        /// <summary>
        /// Only drops references. Click handlers are detached by OnPause, not here.
        /// </summary>
        public void DisposeEx()
        {
            menuLayout = null;
            profileContainer = null;
            profileFragment = null;

            btnPlay = null;
            btnGiocate = null;
            btnSettings = null;
            btnContattaci = null;
            btnRegolamento = null;
            btnPrivacy = null;
        }

        /// <summary>
        /// Copies the current login flag into the embedded profile view. It needs profileFragment,
        /// which OnViewCreated sets.
        /// </summary>
        public void UpdateProfile()
        {
            profileFragment.Logged = ApplicationManager.IsLogged;
        }

        /// <summary>
        /// Activity is null while the fragment is detached. This is the only handler that checks
        /// for that before using it.
        /// </summary>
        void MenuLayout_Click(object sender, EventArgs e)
        {
            if (Activity == null)
            {
                return;
            }

            (Activity as MainActivity).CloseMenu();
        }

        /// <summary>
        /// The same profile button leads to EditProfile for a logged-in user and to Login for a
        /// guest. The menu is closed first in both cases.
        /// </summary>
        void ProfileFragment_OnLoginPressed(object sender, EventArgs e)
        {
            (Activity as MainActivity).CloseMenu();
            if(ApplicationManager.IsLogged)
            {
                ApplicationManager.SetState(Libs.Shared.ApplicationStates.EditProfile, Activity);
            }
            else
            {
                ApplicationManager.SetState(Libs.Shared.ApplicationStates.Login, Activity);
            }
        }

        /// <summary>
        /// Not logged in: the login screen gets "Gaming", so play can continue after login. Logged
        /// in but e-mail not verified: the user data is fetched again, and btnGiocaPressed tells
        /// MainActivity the request came from Play.
        /// </summary>
        void BtnPlay_Click(object sender, EventArgs e)
        {
            (Activity as MainActivity).CloseMenu();
            // A logged-in user with a verified e-mail goes straight to ConfermaPunti.
            if (ApplicationManager.IsLogged)
            {
                if (ApplicationManager.EMailVerified)
                {
                    ApplicationManager.SetState(Libs.Shared.ApplicationStates.ConfermaPunti, Activity);
                }
                else
                {
                    (Activity as MainActivity).btnGiocaPressed = true;
                    (Activity as MainActivity).SendData<WSRecuperaDati>();
                }
            }
            else
            {
                // The Bundle is disposed as soon as SetState returns, because of the using block.
                using (Bundle extras = new Bundle())
                {
                    extras.PutBoolean("Gaming", true);
                    ApplicationManager.SetState(Libs.Shared.ApplicationStates.Login, Activity, extras);
                }
            }
        }

        /// <summary>
        /// A guest gets the msg_non_loggato alert. Only logged-in users reach ListaScontrini.
        /// </summary>
        void BtnGiocate_Click(object sender, EventArgs e)
        {
            // The menu stays open when the alert is shown, and closes only when navigating.
            if(!ApplicationManager.IsLogged)
            {
                (Activity as MainActivity).ShowAlert(GetString(Resource.String.msg_non_loggato), "");
            }
            else
            {
                (Activity as MainActivity).CloseMenu();
                ApplicationManager.SetState(Libs.Shared.ApplicationStates.ListaScontrini, Activity);
            }
        }

        /// <summary>
        /// Settings, like Contatti and Premi below, opens with no login check.
        /// </summary>
        void BtnSettings_Click(object sender, EventArgs e)
        {
            (Activity as MainActivity).CloseMenu();
            ApplicationManager.SetState(Libs.Shared.ApplicationStates.Settings, Activity);
        }

        void BtnContattaci_Click(object sender, EventArgs e)
        {
            (Activity as MainActivity).CloseMenu();
            ApplicationManager.SetState(Libs.Shared.ApplicationStates.Contatti, Activity);
        }

        /// <summary>
        /// The menu is not closed on either path, unlike most other buttons.
        /// </summary>
        void BtnRegolamento_Click(object sender, EventArgs e)
        {
            // The rules page needs a link, so an empty link shows a message instead.
            if (!string.IsNullOrEmpty(ConcorsoManager.linkRegolamento))
            {
                ApplicationManager.SetState(Libs.Shared.ApplicationStates.Regolamento, Activity);
            }
            else
            {
                (Activity as MainActivity).ShowAlert(GetString(Resource.String.msg_nessun_regolamento), "");
            }
        }

        void BtnPrivacy_Click(object sender, EventArgs e)
        {
            // Like the rules button, this needs a non-empty link from ConcorsoManager, or the
            // msg_nessuna_privacy alert is shown.
            if (!string.IsNullOrEmpty(ConcorsoManager.linkPrivacy))
            {
                // The privacy page opens read-only, with no acceptance check and not as part of a
                // play.
                using (Bundle extras = new Bundle())
                {
                    // Bundle keys are case-sensitive, so "gaming" here is a different key from
                    // "Gaming" in BtnPlay_Click.
                    extras.PutBoolean("gaming", false);
                    extras.PutBoolean("enableCheck", false);
                    ApplicationManager.SetState(Libs.Shared.ApplicationStates.Privacy, Activity, extras);
                }
            }
            else
            {
                (Activity as MainActivity).ShowAlert(GetString(Resource.String.msg_nessuna_privacy), "");
            }
        }

        void BtnPremi_Click(object sender, EventArgs e)
        {
            (Activity as MainActivity).CloseMenu();
            ApplicationManager.SetState(Libs.Shared.ApplicationStates.Premi, Activity);
        }
    }
}
