/*
 * A portrait screen whose two buttons move the app to another state. PageControllerBase drives the
 * lifecycle: Initialize loads the layout and finds the buttons, SetEvents and UnsetEvents attach
 * and remove their click handlers, and DisposeEx drops the button references. btnNo leads to the
 * ScaricaPunti state and btnSi to Scontrino, each through ApplicationManager.SetState with this
 * page as the source.
 */
using System;

using EvtaNix.Utils;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using Android.Support.V4.Content;
using Android.Animation;
using Android.Support.V4.App;

using EvtaNix.Libs.Shared;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    /// <summary>
    /// ParentActivity makes MainActivity the target of Up navigation.
    /// </summary>
    [Activity(Label = "GrattApp", ParentActivity = typeof(MainActivity), ScreenOrientation=ScreenOrientation.Portrait)]
    public class ConfermaPuntiActivity : PageControllerBase
    {
        #region VARIABLES

        Button btnNo;
        Button btnSi;

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region CONSTRUCTOR

        public ConfermaPuntiActivity()
        {
        }

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region GENERAL METHODS

        public override void Initialize()
        {
            base.Initialize();

            // The layout must be set before FindViewById, or the lookups below return null.
            SetContentView(Resource.Layout.confermaPuntiActivity);

            SetToolBar(false, string.Empty);

            btnNo = FindViewById<Button>(Resource.Id.btnNo);
            btnSi = FindViewById<Button>(Resource.Id.btnSi);
        }

        public override void DisposeEx(bool dismissController)
        {
            btnNo = null;
            btnSi = null;

            base.DisposeEx(dismissController);
        }

        public override void SetEvents()
        {
            base.SetEvents();

            // Needs Initialize to have run first, so that the buttons have been found.
            btnNo.Click += BtnNo_Click;
            btnSi.Click += BtnSi_Click;
        }

        public override void UnsetEvents()
        {
            base.UnsetEvents();

            // Assumes the buttons are still set, so this has to run before DisposeEx clears them.
            btnNo.Click -= BtnNo_Click;
            btnSi.Click -= BtnSi_Click;
        }

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region EVENT HANDLERS

        private void BtnNo_Click(object sender, EventArgs e)
        {
            // Passes this page and no extra data to the state change.
            ApplicationManager.SetState(ApplicationStates.ScaricaPunti, this, null);
        }

        private void BtnSi_Click(object sender, EventArgs e)
        {
            ApplicationManager.SetState(ApplicationStates.Scontrino, this, null);
        }
 
		#endregion
    }
}
