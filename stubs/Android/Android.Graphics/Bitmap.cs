// Stand-in for Android.Graphics.Bitmap (Mono.Android): a pixel buffer in ARGB_8888 memory order (bytes R, G, B, A, premultiplied), coded through ImageSharp.
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace Android.Graphics
{
	public class Bitmap : Java.Lang.Object
	{
		public enum Config { Argb8888 }
		public enum CompressFormat { Jpeg, Png }

		internal readonly byte[] pixels;

		Bitmap(int width, int height, byte[] pixels)
		{
			Width = width;
			Height = height;
			this.pixels = pixels ?? new byte[width * height * 4];
		}

		public int Width { get; }
		public int Height { get; }
		public int ByteCount => pixels.Length;

		public Config GetConfig() => Config.Argb8888;

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			if (width <= 0 || height <= 0)
				throw new ArgumentException("width and height must be > 0");
			return new Bitmap(width, height, null);
		}

		/// <summary>
		/// Always returns a new copy, while Android may return the source itself when the region
		/// covers all of it.
		/// </summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
		{
			if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
				throw new ArgumentException("the region must lie inside the source bitmap");
			var b = new Bitmap(width, height, null);
			for (int row = 0; row < height; row++)
				Array.Copy(source.pixels, ((y + row) * source.Width + x) * 4, b.pixels, row * width * 4, width * 4);
			return b;
		}

		/// <summary>
		/// Always returns a new bitmap, even at the same size, while Android returns src unchanged
		/// when no scaling is needed.
		/// </summary>
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			using (var img = src.ToImage(true))
			{
				img.Mutate(c => c.Resize(dstWidth, dstHeight, filter ? KnownResamplers.Triangle : KnownResamplers.NearestNeighbor));
				return FromImage(img);
			}
		}

		/// <summary>
		/// Always returns true here, so an encoder failure throws instead of giving false as on
		/// Android.
		/// </summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			// JPEG has no alpha: the premultiplied colours are written, as Skia does (transparent becomes black).
			using (var img = ToImage(format == CompressFormat.Png))
			{
				if (format == CompressFormat.Png)
					img.SaveAsPng(stream);
				else
					img.SaveAsJpeg(stream, new JpegEncoder { Quality = Math.Clamp(quality, 1, 100) });
			}
			return true;
		}

		public void CopyPixelsToBuffer(Java.Nio.Buffer dst)
		{
			Array.Copy(pixels, 0, dst.array, dst.position, pixels.Length);
			dst.position += pixels.Length;
		}

		public void CopyPixelsFromBuffer(Java.Nio.Buffer src)
		{
			Array.Copy(src.array, src.position, pixels, 0, pixels.Length);
			src.position += pixels.Length;
		}

		internal static Bitmap FromImage(Image<Rgba32> img)
		{
			var b = new Bitmap(img.Width, img.Height, null);
			img.CopyPixelDataTo(b.pixels);
			for (int i = 0; i < b.pixels.Length; i += 4)
			{
				int a = b.pixels[i + 3];
				for (int c = i; c < i + 3; c++)
					b.pixels[c] = (byte)((b.pixels[c] * a + 127) / 255);
			}
			return b;
		}

		internal Image<Rgba32> ToImage(bool unpremultiply)
		{
			var px = (byte[])pixels.Clone();
			for (int i = 0; unpremultiply && i < px.Length; i += 4)
			{
				int a = px[i + 3];
				for (int c = i; c < i + 3; c++)
					px[c] = (byte)(a == 0 ? 0 : Math.Min(255, (px[c] * 255 + a / 2) / a));
			}
			return Image.LoadPixelData<Rgba32>(px, Width, Height);
		}
	}
}
