/*
 * Tells the user that a confirmation email was sent. The localized text is formatted with the
 * stored address; the address is shown in bold and the word 'Spam' in italics. If the address is
 * missing or not found in the text, plain text is shown. Both the back key and the toolbar home
 * item switch the app to Home with a slide transition.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Java.Lang;
using Android.Text.Style;
using Android.Text;
using EvtaNix.Libs.Shared;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Activity(Label = "GrattApp",
		ParentActivity = typeof(MainActivity),
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class ConfermaEmailActivity : PageControllerBase
	{
		TextView lblDesc;

		public ConfermaEmailActivity ()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			SetContentView(Resource.Layout.activityConfermaEmail);
			lblDesc = FindViewById<TextView>(Resource.Id.lblDesc);

			// -1 means the address was not found, and then no styling is applied at all.
			int startEMail = -1;
			string txt = GetString(Resource.String.confemail);
			if(!string.IsNullOrEmpty(ApplicationManagerBase.EMail))
			{
				txt = string.Format(txt, ApplicationManagerBase.EMail);
				startEMail = txt.IndexOf(" (" + ApplicationManagerBase.EMail + ") ", System.StringComparison.InvariantCultureIgnoreCase);
			}
			else
			{
				txt = string.Format(txt, string.Empty);
			}

			// The italic span is set only inside the styled branch below, so 'Spam' is italic only
			// when the address was found as well.
			int startSpam = txt.IndexOf(" 'Spam' ", System.StringComparison.InvariantCultureIgnoreCase);

			if(startEMail != -1)
			{
				using (var styledText = new SpannableString(txt))
				{
					styledText.SetSpan(new StyleSpan(TypefaceStyle.Bold), startEMail, startEMail + (" (" + ApplicationManagerBase.EMail + ") ").Length, SpanTypes.ExclusiveExclusive);
					if(startSpam != -1)
					{
						// ExclusiveInclusive lets text inserted at the end of this span take the
						// italic style; the bold span uses ExclusiveExclusive and does not.
						styledText.SetSpan(new StyleSpan(TypefaceStyle.Italic), startSpam, startSpam + " 'Spam' ".Length, SpanTypes.ExclusiveInclusive);
					}
					lblDesc.TextFormatted = styledText;
				}
			}
			else
			{
				lblDesc.Text = txt;
			}
			SetToolBar(Resource.Drawable.btnback);
		}

		public override void DisposeEx(bool dismissController)
		{
			lblDesc = null;
			base.DisposeEx(dismissController);
		}

		public override bool OnOptionsItemSelected (Android.Views.IMenuItem item)
		{
			if(item.ItemId == Android.Resource.Id.Home)
			{
				this.OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
				ApplicationManager.SetState(Libs.Shared.ApplicationStates.Home, this);
				// Returns false even after handling Home, and every other item also returns false
				// without calling the base method.
				return false;
			}
			return false;
		}

		public override void OnBackPressed()
		{
			this.OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
			ApplicationManager.SetState(Libs.Shared.ApplicationStates.Home, this);
		}
	}
}
