// Stand-in for Android.Webkit.WebView (Mono.Android): keeps what it is asked to load; nothing is rendered.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public class WebView : ViewGroup
	{
		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public string Url { get; private set; }

		/// <summary>The HTML (or data) last loaded, for the host's screen dump.</summary>
		public string LoadedData { get; private set; }

		public void LoadData(string data, string mimeType, string encoding)
		{
			LoadedData = data;
			Url = "data:" + mimeType;
		}

		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			LoadedData = data;
			Url = baseUrl;
		}

		public void LoadUrl(string url)
		{
			LoadedData = null;
			Url = url;
		}
	}
}
