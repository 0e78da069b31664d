// Stand-in for Android.Graphics.Canvas, Matrix and Paint (Mono.Android): draws bitmaps onto a bitmap with source-over compositing (identity matrix, default paint).
namespace Android.Graphics
{
	public class Canvas : Java.Lang.Object
	{
		readonly Bitmap target;

		public Canvas(Bitmap bitmap)
		{
			target = bitmap;
		}

		/// <summary>
		/// The matrix and the paint are ignored, so the bitmap is drawn untransformed at the
		/// origin, while Android applies both.
		/// </summary>
		public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint) => DrawBitmap(bitmap, 0f, 0f, paint);

		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
			int x0 = (int)System.Math.Round(left), y0 = (int)System.Math.Round(top);
			for (int y = System.Math.Max(0, y0); y < System.Math.Min(target.Height, y0 + bitmap.Height); y++)
				for (int x = System.Math.Max(0, x0); x < System.Math.Min(target.Width, x0 + bitmap.Width); x++)
				{
					int s = ((y - y0) * bitmap.Width + (x - x0)) * 4, d = (y * target.Width + x) * 4;
					int inv = 255 - bitmap.pixels[s + 3];
					for (int c = 0; c < 4; c++)
						target.pixels[d + c] = (byte)(bitmap.pixels[s + c] + (target.pixels[d + c] * inv + 127) / 255);
				}
		}
	}

	public class Matrix : Java.Lang.Object
	{
	}

	public class Paint : Java.Lang.Object
	{
	}
}
