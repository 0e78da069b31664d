// Stand-in for Plugin.Media (Xam.Plugin.Media: the phone's gallery and camera): picking returns a copy of the file the launcher's `gallery PATH` sets, taking a photo a copy of the one `camera PATH` sets; with none set there is no camera.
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

		/// <summary>Launcher hook (not plugin API): the picture the camera takes next; null means the phone has no camera.</summary>
		public static string CameraPath { get; set; }

		public static IMedia Current { get; } = new MediaImplementation();
	}

	public class MediaImplementation : IMedia
	{
		public bool IsCameraAvailable => CrossMedia.CameraPath != null;
		public bool IsTakePhotoSupported => true;
		public bool IsPickPhotoSupported => true;

		public Task<bool> Initialize() => Task.FromResult(true);

		/// <summary>As on Android, the picked picture is copied into the app's storage, so the app may delete the file it gets.</summary>
		public Task<MediaFile> PickPhotoAsync() => Copy(CrossMedia.GalleryPath, "temp", null);

		/// <summary>The photo is stored in the folder and under the name the options give.</summary>
		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Copy(CrossMedia.CameraPath, options.Directory, options.Name);

		static Task<MediaFile> Copy(string source, string folder, string name)
		{
			if (source == null || !File.Exists(source))
				return Task.FromResult<MediaFile>(null);
			var dir = Path.Combine(HostEnvironment.DataDirectory, "Pictures", folder);
			Directory.CreateDirectory(dir);
			var copy = Path.Combine(dir, name ?? Path.GetFileName(source));
			File.Copy(source, copy, true);
			return Task.FromResult(new MediaFile(copy));
		}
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

		public void Dispose()
		{
		}
	}
}
