/*
 * Shows privacy HTML in a WebView inside a scroll view, with an optional checkbox. EnableCheckBox
 * and HtmlText must be set before the view is created; they are saved to instance state and
 * restored from it. Checked reports the checkbox and returns false once DisposeEx has released the
 * views.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Pdf;
using Android.Support.V4.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	/// <summary>
	/// Privacy text view.
	/// </summary>
	public class TPrivacyView : Fragment
	{
		// Vars
		private const string E_ENABLECHECK = "EnableCheckBox";
		private const string E_HTMLTEXT = "HtmlText";

		private WebView webView;
		private ScrollView scrollView;
		private CheckBox checkBox;

		#region Properties

		public bool EnableCheckBox
		{
			get;
			set;
		}

		public string HtmlText
		{
			get;
			set;
		}

		#endregion

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The properties come back only from saved state; no Arguments are read, so a new
			// instance depends on its creator setting them.
			if (savedInstanceState != null)
			{
				EnableCheckBox = savedInstanceState.GetBoolean(E_ENABLECHECK);
				HtmlText = savedInstanceState.GetString(E_HTMLTEXT);
			}

			// The fragment is not retained and is rebuilt with its activity, which is why the
			// properties go through instance state.
			RetainInstance = false;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.layoutPrivacy, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			view.SetBackgroundColor(EvtaNix.Utils.ColorsManager.Bianco().ToColor());

			webView = view.FindViewById<WebView>(Resource.Id.txtControllerHtml);
			checkBox = view.FindViewById<CheckBox>(Resource.Id.checkboxPrivacy);
			scrollView = view.FindViewById<ScrollView>(Resource.Id.txtControllerScroll);
			webView.DrawingCacheBackgroundColor = EvtaNix.Utils.ColorsManager.Bianco().ToColor();
			scrollView.SmoothScrollingEnabled = true;

			if (!EnableCheckBox)
			{
				// Gone removes the checkbox from the layout entirely instead of leaving an empty
				// gap.
				checkBox.Visibility = ViewStates.Gone;
			}

			if (!string.IsNullOrEmpty(HtmlText))
			{
				ShowHtml(HtmlText);
			}
		}

		public void DisposeEx()
		{
			webView = null;
			checkBox = null;
			scrollView = null;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			outState.PutBoolean(E_ENABLECHECK, EnableCheckBox);
			outState.PutString(E_HTMLTEXT, HtmlText);
		}

		private void Initialize()
		{
		}

		private void ShowHtml(string htmlText)
		{
			try
			{
				// The HTML is loaded directly as a string, declared as UTF-8.
				webView.LoadData(htmlText, "text/html; charset=utf-8", "UTF-8");
			}
			catch (Exception ex) 
			{
				(Activity as PrivacyActivity).ShowAlert(ex.Message, string.Empty);
			}
		}

		public void ScrollToBottom()
		{
			// Requires the view to exist: call it after OnViewCreated and before DisposeEx.
			scrollView.FullScroll(FocusSearchDirection.Down);
		}

		public bool Checked
		{
			get
			{
				// Returns false before the view is created and after DisposeEx has nulled the
				// checkbox.
				if(checkBox != null)
				{
					return checkBox.Checked;
				}

				return false;
			}
		}
	}
}
