// Stand-in for Android.Graphics.Color, Point and TypefaceStyle (Mono.Android): plain values.
namespace Android.Graphics
{
	/// <summary>
	/// Keeps only the packed int here, while Xamarin's struct also exposes the channel values.
	/// </summary>
	public struct Color
	{
		readonly int argb;

		public Color(int argb)
		{
			this.argb = argb;
		}

		public static Color Argb(int alpha, int red, int green, int blue) => new Color((alpha & 255) << 24 | (red & 255) << 16 | (green & 255) << 8 | (blue & 255));

		public static Color Transparent => new Color(0);
	}

	public class Point : Java.Lang.Object
	{
		public int X { get; set; }
		public int Y { get; set; }
	}

	public enum TypefaceStyle
	{
		Bold = 1,
		Italic = 2
	}
}
