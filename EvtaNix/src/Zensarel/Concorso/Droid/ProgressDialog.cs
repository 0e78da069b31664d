/*
 * Non-cancelable loading dialog with its own style, showing a progress bar and a message. The
 * message is kept in a field, so SetMessage also works before the view exists: OnCreate shows the
 * latest value, and later calls update the label directly.
 */
using Android.Widget;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.App;




namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class ProgressDialog : Dialog
	{
		private TextView textToShow = null;
		private ProgressBar progressBar = null;
		string txtToShow = null;

		public ProgressDialog(Context context, string txtToShow) : base(context, Resource.Style.LoadingDialogStyle)
		{
			SetCancelable(false);
			this.txtToShow = txtToShow;
		}

		public bool Cancelled
		{ get; set; }

		public bool Indeterminate
		{ get; set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			SetContentView(Resource.Layout.activityProgressDialog);
			textToShow = FindViewById<TextView>(Resource.Id.textSpinner);
			progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);

			textToShow.Text = txtToShow;

		}

		public void SetMessage(string msg)
		{
			txtToShow = msg;
			// Before OnCreate the label is still null, so only the field changes.
			if (textToShow != null)
			{
				textToShow.Text = txtToShow;
			}
		}
	}
}
