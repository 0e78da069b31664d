/*
 * A ScrollView that never handles or intercepts touch events, so gestures reach its children
 * instead of scrolling it. Each constructor enables smooth scrolling.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    public class TScrollView : ScrollView
    {

        public TScrollView(Context context) : base(context)
        {
            Initialize();
        }
        public TScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public TScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {

            SmoothScrollingEnabled = true;
        }


        /// <summary>
        /// Returning false here and in OnInterceptTouchEvent means the view can be scrolled only
        /// from code.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            return false;

        }


        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }


    }
}
