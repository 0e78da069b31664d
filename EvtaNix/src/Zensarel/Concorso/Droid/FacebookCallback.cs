/*
 * Adapts the Facebook SDK's Java callback interface to settable C# delegates. Each SDK callback
 * invokes the matching delegate only if one is assigned.
 */
using System;
using Android.Runtime;
using Java.Lang;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class FacebookCallback<TResult>
		  : Java.Lang.Object, IFacebookCallback where TResult : LoginResult
	{
		public Action HandleCancel { get; set; }
		public Action<FacebookException> HandleError { get; set; }
		public Action<LoginResult> HandleSuccess { get; set; }

		public virtual void OnSuccess(Java.Lang.Object result)
		{
			// The Java result object is cast to LoginResult before it is handed to the delegate.
			HandleSuccess?.Invoke(result.JavaCast<LoginResult>());
		}

		public void OnCancel()
		{
			HandleCancel?.Invoke();
		}

		public void OnError(FacebookException error)
		{
			HandleError?.Invoke(error);
		}
	}
}
