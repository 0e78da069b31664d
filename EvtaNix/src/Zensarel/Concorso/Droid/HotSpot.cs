/*
 * Shows a HotSpotBase label on Android. The first constructor adds a wrap-content, centre-aligned
 * TextView to the given RelativeLayout. SetText changes the text and centres the view on a point.
 * DisposeEx removes the view from the layout and releases it.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using EvtaNix.bl.contracts;
using EvtaNix.Utils;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    public class HotSpot : HotSpotBase
    {
		public TextView lbl;
        RelativeLayout layout;
        public HotSpot(Context context, RelativeLayout layout,double fontSize)
        {
            this.layout = layout;

            lbl = new TextView(context);
			ViewGroup.LayoutParams lp = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			lbl.LayoutParameters = lp;
            lbl.TextAlignment = TextAlignment.Center;

            layout.AddView(lbl); 
        }

        public HotSpot()
        { 
            
        }

        public override void DisposeEx()
        {
            // The view is removed from the layout before disposal so the layout keeps no reference
            // to a released TextView.
            if (lbl != null)
            {
                layout.RemoveView(lbl);
                lbl.Dispose();
            }
            lbl = null;
            layout = null;
            PixelsToRemove = null;
        }

        public override void SetText(string text, TPoint labelCenter)
        {
            lbl.Text = text;

            // Both measure specs are Unspecified, so MeasuredWidth and MeasuredHeight take the
            // text's natural size.
            lbl.Measure(
                Android.Views.View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified),
                Android.Views.View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified));

            // Subtracting half the measured size centres the label: a centre X of 100 and a width
            // of 40 put the left edge at 80.
            lbl.SetX(Convert.ToSingle((labelCenter.X - lbl.MeasuredWidth / 2f)));
            lbl.SetY(Convert.ToSingle((labelCenter.Y - lbl.MeasuredHeight / 2f)));
        }
    }
}
