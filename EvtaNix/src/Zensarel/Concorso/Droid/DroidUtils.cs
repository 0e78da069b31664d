/*
 * Provides static Android helpers. They copy raw bitmap pixels to and from byte arrays, choose a
 * power-of-two decode sample size, check whether external storage is mounted, and validate an
 * email address with a regular expression.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Java.Nio;
using Java.Util.Regex;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	public static class DroidUtils
	{
		public static byte[] GetBytesFromBitmap(Bitmap image)
		{
			byte[] data = null;

			// The buffer is sized to the bitmap's ByteCount. Copying leaves its position at the
			// end, so Rewind is needed before Get can read from the start.
			using (ByteBuffer buffer = ByteBuffer.Allocate(image.ByteCount))
			{
				image.CopyPixelsToBuffer(buffer);

				buffer.Rewind();

				data = new byte[image.ByteCount];

				buffer.Get(data);
				return data;
			}
		}

		public static Bitmap GetBitmapFromBytes(byte[] data, int w, int h)
		{
			// The pixels are copied raw, so data must hold w*h*4 bytes in ARGB_8888 layout, as
			// produced by GetBytesFromBitmap for a bitmap of that config.
			Bitmap bitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);

			using (ByteBuffer buffer = ByteBuffer.Wrap(data))
			{
				buffer.Rewind();

				bitmap.CopyPixelsFromBuffer(buffer);
			}

			return bitmap;
		}

		/// <summary>
		/// Returns the largest power of two that keeps both sides at or above the request. Example:
		/// 4000x3000 to 1000x750 gives halves 2000x1500. 1 → 2 → 4 pass, since 1000≥1000 and
		/// 750≥750, and 8 fails, so the result is 4.
		/// </summary>
		public static int CalculateInSampleSize(int bitmapWidth, int bitmapHeight, int reqWidth, int reqHeight)
		{
			int inSampleSize = 1;

			if (bitmapHeight > reqHeight || bitmapWidth > reqWidth)
			{
				int halfHeight = bitmapHeight / 2;
				int halfWidth = bitmapWidth / 2;

				while ((halfHeight / inSampleSize) >= reqHeight && (halfWidth / inSampleSize) >= reqWidth)
				{
					inSampleSize *= 2;
				}
			}

			return inSampleSize;
		}

		public static bool IsExternalStorageWritable()
		{
			string state = Android.OS.Environment.ExternalStorageState;

			// Only MediaMounted counts as writable, so a read-only mount returns false.
			if (Android.OS.Environment.MediaMounted.Equals(state))
			{
				return true;
			}

			return false;
		}

		public static bool EmailWithAddress(string address, bool isMandatory)
		{
			bool isValid = false;

			if (string.IsNullOrEmpty(address))
			{
				// An empty address is valid only when it is optional.
				return !isMandatory;
			}

			string expression = "[A-Z0-9a-z\\._%+-]+@([A-Za-z0-9-]+\\.)+[A-Za-z]{2,4}";

			using (Pattern pattern = Pattern.Compile(expression))
			{
				using (Matcher matcher = pattern.Matcher(address))
				{

					// Matches requires the whole address to fit the pattern, not just a substring.
					isValid = matcher.Matches();
				}
			}

			return isValid;
		}
	}
}
