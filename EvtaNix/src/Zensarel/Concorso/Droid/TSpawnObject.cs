/*
 * One on-screen sprite: an ImageView showing the sphere2 drawable, added by TSpawnDelegate to the
 * owner's RelativeLayout. Start posts to the UI thread and animates the image from its initial
 * scale up to full size; when that ends, Hide waits one second, fades the image out over half a
 * second and then raises OnFinish. DisposeEx cancels the current animation, removes the image from
 * its layout and clears all references, after which Start and Hide do nothing. currentAnimator
 * holds the animator started most recently, by Start or Hide.
 */
using System;

using EvtaNix.Utils;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Views;
using Android.Animation;
using Android.Support.V4.Content;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    public class TSpawnObject : ISpawnObject
    {
        #region VARIABLES

        PageControllerBase ownerController;
        RelativeLayout ownerView;

        #endregion

        #region PROPERTIES

        public EventHandler OnFinish { get; set; }


        public ImageView imageView
        {
            get;
            private set;
        }

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region CONSTRUCTORS

        public TSpawnObject(PageControllerBase ownerController, RelativeLayout ownerView)
        {
            this.ownerController = ownerController;
            this.ownerView = ownerView;

            // The owning activity serves as the view's context.
            imageView = new ImageView(ownerController);

            imageView.SetImageResource(Resource.Drawable.sphere2);
        }

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region INTERFACE METHODS

        public void DisposeEx()
        {
            try
            {
                if (currentAnimator != null)
                {
                    currentAnimator.Cancel();
                    currentAnimator.Dispose();
                }

                if (imageView != null)
                {
                    imageView.ClearAnimation();

                    // Removing the view from the layout takes it off screen before it is disposed.
                    ownerView.RemoveView(imageView);

                    imageView.Dispose();
                }
            }
            catch (Exception ex)
            {
				Xamarin.Insights.Report(ex);
            }

            // References are cleared even if a step above threw, so later calls find null and
            // return.
            currentAnimator = null;
            imageView = null;

            ownerController = null;
            ownerView = null;
        }

        ViewPropertyAnimator currentAnimator;

        public void Start()
        {
            if (imageView == null)
                return;

            // Animations are started on the UI thread; imageView is checked again inside because
            // DisposeEx may run before the posted action does.
            ownerController.RunOnUiThread(() =>
            {
                try
                {
                    if (imageView != null)
                    {
                        currentAnimator = imageView.Animate();

                        // No duration is set, so the scale-up uses the platform default.
                        currentAnimator.ScaleX(1.0f);
                        currentAnimator.ScaleY(1.0f);
                        // The end action chains directly into the fade-out.
                        currentAnimator.WithEndAction(new Java.Lang.Runnable(() => Hide()));
                    }
                }
                catch (Exception ex)
                {
					Xamarin.Insights.Report(ex);
                }
            });
        }

        private void Hide()
        {
            if (imageView == null)
                return;

            try
            {
                currentAnimator = imageView.Animate();

                currentAnimator.Alpha(0.0f);
                // Example: after growing, the image stays fully visible for 1000 ms and then fades
                // over 500 ms, so OnFinish comes about 1.5 s after the grow ends.
                currentAnimator.SetStartDelay(1000);
                currentAnimator.SetDuration(500);
                currentAnimator.WithEndAction(new Java.Lang.Runnable(() =>
                {
                    if (OnFinish != null)
                    {
                        // Through this event TSpawnDelegate removes and disposes the object.
                        OnFinish(this, new EventArgs());
                    }
                }));
            }
            catch (Exception ex)
            {
				Xamarin.Insights.Report(ex);
            }
        }

        #endregion
    }
}
