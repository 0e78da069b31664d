// Stand-in for Lyft.Scissors (image-cropping widget): a CropView that crops the centred square of the bitmap it shows.
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace Lyft.Scissors
{
	public class CropView : ImageView
	{
		Bitmap shown;

		public CropView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public override void SetImageBitmap(Bitmap bm)
		{
			base.SetImageBitmap(bm);
			shown = bm;
		}

		/// <summary>A new bitmap with the centred square of the shown one; null when none is shown.</summary>
		public Bitmap Crop()
		{
			if (shown == null)
				return null;
			var side = System.Math.Min(shown.Width, shown.Height);
			return Bitmap.CreateBitmap(shown, (shown.Width - side) / 2, (shown.Height - side) / 2, side, side);
		}
	}
}
