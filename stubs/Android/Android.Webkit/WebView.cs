// Stand-in for Android.Webkit.WebView (Mono.Android): keeps what it is asked to load; nothing is rendered.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public class WebView : ViewGroup
	{
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>The HTML (or data) last loaded, for the host's screen dump.</summary>
		public string LoadedData { get; private set; }

		public void LoadData(string data, string mimeType, string encoding)
		{
			LoadedData = data;
		}
	}
}
