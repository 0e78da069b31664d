// Stand-in for Android.Media.MediaPlayer (Mono.Android): no sound device; it records what plays ("sound: NAME").
using Android.Content.Res;
using Android.Runtime;

namespace Android.Media
{
	public class MediaPlayer : Java.Lang.Object
	{
		string source;

		public bool IsPlaying { get; private set; }
		public bool Looping { get; set; }

		public void Reset() { IsPlaying = false; source = null; }
		public void SetDataSource(string path) { source = path; }
		public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length) { source = AssetFileDescriptor.Names.TryGetValue(fd, out var name) ? name : "file"; }
		public void Prepare() { }
		public void Stop() { IsPlaying = false; }
		public void Release() => Reset();

		/// <summary>
		/// Only logs the source: nothing plays, and since no completion happens, IsPlaying stays
		/// true until Stop, Reset or Release.
		/// </summary>
		public void Start()
		{
			if (IsPlaying)
				return;
			IsPlaying = true;
			HostEnvironment.Log("sound: " + source);
		}
	}
}
