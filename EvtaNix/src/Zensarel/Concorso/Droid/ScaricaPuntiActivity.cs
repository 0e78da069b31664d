/*
 * A portrait screen with a single button that returns the app to the Home state.
 * PageControllerBase drives it: Initialize loads the layout and finds btnHoCapito, SetEvents and
 * UnsetEvents attach and remove the click handler, and DisposeEx drops the reference. The click
 * calls ApplicationManager.SetState with this page as the source and no extra data.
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
    [Activity(Label = "GrattApp", ParentActivity = typeof(MainActivity), ScreenOrientation=ScreenOrientation.Portrait)]
    public class ScaricaPuntiActivity : PageControllerBase
    {
        #region VARIABLES

        Button btnHoCapito;

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region CONSTRUCTOR

        public ScaricaPuntiActivity()
        {
        }

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region GENERAL METHODS

        public override void Initialize()
        {
            base.Initialize();

            // The layout must be set before FindViewById, or the button lookup returns null.
            SetContentView(Resource.Layout.scaricaPuntiActivity);

            SetToolBar(false, string.Empty);

            btnHoCapito = FindViewById<Button>(Resource.Id.btnHoCapito);
        }

        public override void DisposeEx(bool dismissController)
        {
            btnHoCapito = null;

            base.DisposeEx(dismissController);
        }

        public override void SetEvents()
        {
            base.SetEvents();

            // Needs Initialize to have run first, so that btnHoCapito is set.
            btnHoCapito.Click += BtnHoCapito_Click;
        }

        public override void UnsetEvents()
        {
            base.UnsetEvents();

            // Has to run before DisposeEx clears the button, or this line meets a null field.
            btnHoCapito.Click -= BtnHoCapito_Click;
        }

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region EVENT HANDLERS

        private void BtnHoCapito_Click(object sender, EventArgs e)
        {
            ApplicationManager.SetState(ApplicationStates.Home, this, null);
        }

        #endregion
    }
}
