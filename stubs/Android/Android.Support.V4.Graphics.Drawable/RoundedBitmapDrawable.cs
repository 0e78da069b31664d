// Stand-in for Android.Support.V4.Graphics.Drawable.RoundedBitmapDrawable(Factory) (support library): a drawable keeping its bitmap and the circular flag.
using Android.Content.Res;
using Android.Graphics;

namespace Android.Support.V4.Graphics.Drawable
{
	public class RoundedBitmapDrawable : global::Android.Graphics.Drawables.Drawable
	{
		internal RoundedBitmapDrawable(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
		public bool Circular { get; set; }
	}

	public static class RoundedBitmapDrawableFactory
	{
		public static RoundedBitmapDrawable Create(Resources res, Bitmap src) => new RoundedBitmapDrawable(src);
	}
}
