// Stand-in for Android.Graphics.BitmapFactory (Mono.Android): decodes PNG/JPEG (files, streams, arrays, the app's drawables) into Bitmaps; null when undecodable.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace Android.Graphics
{
	public class BitmapFactory : Java.Lang.Object
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public Bitmap.Config InPreferredConfig { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts) => Decode(data.AsSpan(offset, length).ToArray(), opts);

		public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length) => Task.Run(() => DecodeByteArray(data, offset, length));

		public static Bitmap DecodeFile(string pathName) => System.IO.File.Exists(pathName) ? Decode(System.IO.File.ReadAllBytes(pathName), null) : null;

		public static Bitmap DecodeStream(Stream @is)
		{
			using (var ms = new MemoryStream())
			{
				@is.CopyTo(ms);
				return Decode(ms.ToArray(), null);
			}
		}

		/// <summary>Reads Resources/drawable*/NAME.* (or mipmap*) for the app's resource id.</summary>
		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts)
		{
			var name = HostEnvironment.ResourceName(id);
			var root = HostEnvironment.AppFile("Resources");
			// Takes the first matching folder in ordinal order and applies no density scaling,
			// while Android picks the folder for the screen density and scales the bitmap to it.
			var file = name == null || !Directory.Exists(root) ? null : Directory.GetDirectories(root, name.Value.Kind.ToLowerInvariant() + "*").OrderBy(d => d, StringComparer.Ordinal)
				.SelectMany(d => Directory.GetFiles(d, name.Value.Name + ".*")).FirstOrDefault(f => !f.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
			if (file == null)
			{
				if (opts != null)
					opts.OutWidth = opts.OutHeight = -1;
				return null;
			}
			return Decode(System.IO.File.ReadAllBytes(file), opts);
		}

		static Bitmap Decode(byte[] data, Options opts)
		{
			int sample = 1;
			if (opts != null)
			{
				opts.OutWidth = opts.OutHeight = -1;
				while (sample * 2 <= opts.InSampleSize)
					sample *= 2;
			}
			try
			{
				if (opts != null && opts.InJustDecodeBounds)
				{
					var info = Image.Identify(data);
					if (info != null)
					{
						opts.OutWidth = Math.Max(1, info.Width / sample);
						opts.OutHeight = Math.Max(1, info.Height / sample);
					}
					return null;
				}
				using (var img = Image.Load<Rgba32>(data))
				{
					if (sample > 1)
					{
						int w = Math.Max(1, img.Width / sample), h = Math.Max(1, img.Height / sample);
						img.Mutate(c => c.Resize(w, h, KnownResamplers.Box));
					}
					if (opts != null)
					{
						opts.OutWidth = img.Width;
						opts.OutHeight = img.Height;
					}
					return Bitmap.FromImage(img);
				}
			}
			catch (ImageFormatException)
			{
				return null;
			}
		}
	}
}
