/*
 * Shows the signed-in user's name, e-mail and circular profile picture, or a login button when
 * nobody is signed in. Setting Logged rebuilds these views from ApplicationManager, and it is
 * applied after the views are found and again on every resume. While resumed, clicks on the
 * button, the picture or the whole fragment view raise OnLoginPressed; the handlers are attached
 * in OnResume and removed in OnPause so each is attached once.
 */
using System;
using Android.Content;
using Android.OS;

using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Graphics.Drawable;
using Android.Graphics;

using EvtaNix.Utils;
using EvtaNix.Libs.Shared;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    public class ProfileFragment : Android.Support.V4.App.Fragment
    {
        TextView lblUserName;
        TextView lblEMail;
        ImageView imgProfile;
        Button btnLogin;
        /// <summary>
        /// Raised for clicks on any of the three views, including the picture and background when
        /// already logged in.
        /// </summary>
        public event EventHandler OnLoginPressed;

        public ProfileFragment()
        {

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.profile_fragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            view.SetBackgroundColor(ColorsManager.BluScuro().ToColor());

            lblUserName = view.FindViewById<TextView>(Resource.Id.text_user_name);
            lblEMail = view.FindViewById<TextView>(Resource.Id.text_email);
            imgProfile = view.FindViewById<ImageView>(Resource.Id.user_icon);
            btnLogin = view.FindViewById<Button>(Resource.Id.btn_login);

            lblUserName.SetTextColor(ColorsManager.GrigioChiaro().ToColor());
            lblEMail.SetTextColor(ColorsManager.GrigioChiaro().ToColor());
            btnLogin.SetTextColor(ColorsManager.GialloChiaro().ToColor());

            // Must come after the FindViewById calls, because the Logged setter writes to those
            // views.
            Logged = ApplicationManager.IsLogged;

            lblUserName.Clickable = false;
            lblEMail.Clickable = false;
        }

        public void DisposeEx()
        {
            lblUserName = null;
            lblEMail = null;
            imgProfile = null;
            btnLogin = null;
        }

        public override void OnResume()
        {
            base.OnResume();

            Logged = ApplicationManager.IsLogged;

            // Paired with the removals in OnPause, so repeated resume and pause cycles never stack
            // handlers.
            btnLogin.Click += BtnLogin_Click;
            imgProfile.Click += BtnLogin_Click;
            View.Click += BtnLogin_Click;
        }

        public override void OnPause()
        {
            base.OnPause();
            btnLogin.Click -= BtnLogin_Click;
            imgProfile.Click -= BtnLogin_Click;
            View.Click -= BtnLogin_Click;
        }

        void BtnLogin_Click(object sender, EventArgs e)
        {
            // Ignores clicks once the fragment is detached from its activity.
            if (Activity == null)
            {
                return;
            }

            if (OnLoginPressed != null)
            {
                OnLoginPressed(this, new EventArgs());
            }
        }

        bool _logged;
        /// <summary>
        /// The setter requires OnViewCreated to have run, since it writes to the labels, button and
        /// image.
        /// </summary>
        public bool Logged
        {
            get { return _logged; }
            set
            {
                _logged = value;
                if (_logged)
                {
                    // The displayed name is Nome, one space, then Cognome.
                    lblUserName.Text = ApplicationManager.Nome + " " + ApplicationManager.Cognome;
                    lblEMail.Text = ApplicationManager.EMail;
                    btnLogin.Visibility = ViewStates.Gone;
                    lblUserName.Visibility = ViewStates.Visible;
                    lblEMail.Visibility = ViewStates.Visible;
                }
                else
                {
                    btnLogin.Visibility = ViewStates.Visible;
                    lblUserName.Visibility = ViewStates.Gone;
                    lblEMail.Visibility = ViewStates.Gone;
                }
                // The picture always follows the new Logged value.
                SetImgProfile();
            }
        }

        void SetImgProfile()
        {
            if (Logged)
            {
                // The stream is closed by the using block; a null stream falls back to the
                // ic_expand placeholder.
                using (System.IO.FileStream imgStream = ApplicationManager.GetImgProfile())
                {
                    if (imgStream == null)
                    {
                        imgProfile.SetImageResource(Resource.Drawable.ic_expand);
                        imgProfile.Invalidate();
                    }
                    else
                    {
                        using (Bitmap bitmapImg = BitmapFactory.DecodeStream(imgStream))
                        {
                            // Circular makes the drawable crop the bitmap to a circle.
                            RoundedBitmapDrawable roundedImage = RoundedBitmapDrawableFactory.Create(Resources, bitmapImg);
                            roundedImage.Circular = true;
                            imgProfile.SetImageDrawable(roundedImage);
                            imgProfile.Invalidate();
                        }
                    }
                }
            }
            else
            {
                imgProfile.SetImageResource(Resource.Drawable.ic_expand);
                imgProfile.Invalidate();
            }
        }
    }
}
