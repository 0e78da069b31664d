/*
 * A portrait screen that only shows a fixed layout: Initialize, called through PageControllerBase,
 * sets the content view and the toolbar, and Up navigation leads to MainActivity. It has no
 * buttons or handlers of its own; all other lifecycle behaviour comes from the base class.
 */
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
    [Activity(Label = "Premi", ParentActivity = typeof(MainActivity), ScreenOrientation=ScreenOrientation.Portrait)]
    public class PremiActivity : PageControllerBase
    {
        #region CONSTRUCTOR

        public PremiActivity()
        {
        }

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region GENERAL METHODS

        public override void Initialize()
        {
            base.Initialize();

            SetContentView(Resource.Layout.premiActivity);

            SetToolBar(false, string.Empty);
        }
        		
        #endregion
    }
}
