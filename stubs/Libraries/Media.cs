// Stand-in for Plugin.Media (Xam.Plugin.Media: the phone's gallery and camera): picking returns a copy of the file the launcher's `gallery PATH` sets; there is no camera.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Runtime;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
	public static class CrossMedia
	{
		/// <summary>Launcher hook (not plugin API): the gallery picture the user picks next; null means the user cancels.</summary>
		public static string GalleryPath { get; set; }

		public static IMedia Current { get; } = new MediaImplementation();
	}

	public class MediaImplementation : IMedia
	{
		public bool IsCameraAvailable => false;
		public bool IsTakePhotoSupported => true;
		public bool IsPickPhotoSupported => true;

		public Task<bool> Initialize() => Task.FromResult(true);

		/// <summary>As on Android, the picked picture is copied into the app's storage, so the app may delete the file it gets.</summary>
		public Task<MediaFile> PickPhotoAsync()
		{
			var source = CrossMedia.GalleryPath;
			if (source == null || !File.Exists(source))
				return Task.FromResult<MediaFile>(null);
			var dir = Path.Combine(HostEnvironment.DataDirectory, "Pictures", "temp");
			Directory.CreateDirectory(dir);
			var copy = Path.Combine(dir, Path.GetFileName(source));
			File.Copy(source, copy, true);
			return Task.FromResult(new MediaFile(copy));
		}

		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult<MediaFile>(null);
	}
}

namespace Plugin.Media.Abstractions
{
	public interface IMedia
	{
		bool IsCameraAvailable { get; }
		bool IsTakePhotoSupported { get; }
		bool IsPickPhotoSupported { get; }
		Task<bool> Initialize();
		Task<MediaFile> PickPhotoAsync();
		Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
	}

	public class StoreCameraMediaOptions
	{
		public string Directory { get; set; }
		public string Name { get; set; }
	}

	public class MediaFile : IDisposable
	{
		public MediaFile(string path)
		{
			Path = path;
		}

		public string Path { get; }

		public Stream GetStream() => File.OpenRead(Path);

		public void Dispose()
		{
		}
	}
}
