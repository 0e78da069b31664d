/*
 * Maps the Android dialog-fragment lifecycle onto overridable page-controller hooks, so subclasses
 * fill in Initialize, UpdateLayout, SetEvents/UnsetEvents, StartAnimations/StopAnimations and
 * SetVars/SaveVars instead of overriding callbacks. OnCreate restores state and runs Initialize
 * once. OnViewCreated runs it again only if DisposeEx released the view in between. Once
 * DisposeEx(true) sets Disposed, the view-created, start, resume and pause callbacks return early,
 * but OnStop still stops animations. A progress loader is created lazily and reused by ShowLoader
 * and HideLoader, and SendData shows it before subclasses issue their requests.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using EvtaNix.bl.contracts;
using Xamarin;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class BaseDialogFragment : DialogFragment, IPageController
	{
		/// <summary>
		/// Created by ShowLoader, then reused until HideLoader dismisses it and sets it back to
		/// null.
		/// </summary>
		protected ProgressDialog progressDialog;

		public BaseDialogFragment()
		{
		}

		public bool Disposed
		{
			get;
			private set;
		}

		public bool ViewReleased
		{
			get;
			private set;
		}

		public int DisplayWidth
		{
			get;
			private set;
		}

		public int DisplayHeight
		{
			get;
			private set;
		}

		public float ScreenRatio
		{
			get;
			private set;
		}

		public int WSRequestsTries
		{
			get;
			private set;
		}

		#region Events

		/// <summary>
		/// Fragment starting point
		/// </summary>
		/// <param name="savedInstanceState">Saved instance state.</param>
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// A saved bundle takes priority over Arguments, and only one of the two is passed to
			// SetVars, so SetVars must read the same keys from either source.
			if (savedInstanceState != null)
			{
				SetVars(savedInstanceState);
			}
			else if (Arguments != null)
			{
				SetVars(Arguments);
			}

			Initialize();

			// Cleared after Initialize, so the first OnViewCreated does not run Initialize a
			// second time.
			ViewReleased = false;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			if (Disposed)
			{
				return;
			}

			// ViewReleased is set only by DisposeEx, so Initialize runs again here only for a view
			// rebuilt after a release.
			if(ViewReleased)
			{
				Initialize();
			}

			ViewReleased = false;
			UpdateLayout();
		}

		public override void OnResume()
		{
			base.OnResume();

			if (Disposed)
			{
				return;
			}

			SetEvents();
		}

		public override void OnPause()
		{
			base.OnPause();

			if (Disposed)
			{
				return;
			}

			UnsetEvents();
		}

		public override void OnStart()
		{
			base.OnStart();

			if (Disposed)
			{
				return;
			}

			StartAnimations();
		}

		public override void OnStop()
		{
			base.OnStop();

			// Not guarded by Disposed, so animations are stopped even after the controller was
			// dismissed.
			StopAnimations();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			// Subclass values are written into outState before the base implementation runs.
			SaveVars(outState);

			base.OnSaveInstanceState(outState);
		}

		#endregion

		#region IPageController implementation

		public virtual void DisposeEx(bool dismissController)
		{
			ViewReleased = true;

			// The compound OR means a later DisposeEx(false) never clears Disposed once it has
			// been set.
			Disposed |= dismissController;

			if(dismissController)
			{
				Dismiss();
			}
		}

		public void Free()
		{
			// Each step has its own try, so a failure in UnsetEvents or StopAnimations still lets
			// the next step run. Exceptions are reported, not rethrown.
			try
			{
				UnsetEvents();
			}
			catch (Exception exc)
			{
				Insights.Report(exc);
			}

			try
			{
				StopAnimations();
			}
			catch (Exception exc)
			{
				Insights.Report(exc);
			}

			try
			{
				DisposeEx(true);
			}
			catch (Exception exc)
			{
				Insights.Report(exc);
			}
		}

		public virtual void Initialize()
		{
			
		}

		public virtual void UpdateLayout()
		{
			
		}

		public virtual void StartAnimations()
		{
			
		}

		public virtual void StopAnimations()
		{
			
		}

		public virtual void SetEvents()
		{
			
		}

		public virtual void UnsetEvents()
		{
			
		}

		protected virtual void SetVars(Bundle savedInstanceState)
		{
		}

		protected virtual void SaveVars(Bundle outState)
		{
		}

		public void ShowLoader(string message = null, bool showProgress = false)
		{
			try
			{
				// The message is applied at creation. The dialog is indeterminate and cannot be
				// cancelled by the user, so only HideLoader closes it.
				if (progressDialog == null)
				{
					progressDialog = new ProgressDialog(Activity, message);
					progressDialog.Indeterminate = true;
					progressDialog.SetCancelable(false);
				}

				// A null or empty message keeps whatever text the reused dialog already shows.
				if (!string.IsNullOrEmpty(message))
				{
					progressDialog.SetMessage(message);
				}

				progressDialog.Show();
			}
			catch (Exception exc)
			{
				Insights.Report(exc);
			}
		}

		public void HideLoader()
		{
			try
			{
				if (progressDialog != null)
				{
					progressDialog.Dismiss();
					// Nulling the field makes the next ShowLoader build a fresh dialog.
					progressDialog = null;
				}
			}
			catch (Exception exc)
			{
				Insights.Report(exc);
			}
		}

		public virtual void SendData<T>() where T : IWSInfoEntity
		{
			// Overrides call this first so the loader is visible before the request starts.
			ShowLoader("Attendere...");
		}

		/// <summary>
		/// Shows the alert.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="tag">Tag.</param>
		public void ShowAlert(string message, string tag)
		{
			Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(Activity);
			alert.SetTitle(Resource.String.info);
			alert.SetMessage(message);

			// The OK button has no handler, so pressing it only closes the alert.
			alert.SetPositiveButton(Resource.String.ok, (EventHandler<DialogClickEventArgs>)null);

			alert.Create().Show();
		}

		public virtual void OnAlertDismiss(string tag)
		{
			
		}

		#endregion
	}
}
