// Stand-in for the Facebook SDK (Xamarin.Facebook, .Login, .Login.Widget): a sign-in service that signs in the account the launcher sets with FacebookHost.SetAccount.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Org.Json;
using Xamarin.Facebook.Login;

namespace Xamarin.Facebook
{
	/// <summary>Launcher hook (not SDK API): the account the next LoginButton click signs in; a null id means none (the user cancels).</summary>
	public static class FacebookHost
	{
		internal static string Id, FirstName, LastName, Email;

		public static void SetAccount(string id, string firstName, string lastName, string email)
		{
			Id = id;
			FirstName = id == null ? null : firstName;
			LastName = id == null ? null : lastName;
			Email = id == null ? null : email;
		}
	}

	public static class FacebookSdk
	{
		/// <summary>
		/// Does nothing in this stub; the SDK sets itself up for the app here.
		/// </summary>
		public static void SdkInitialize(Context applicationContext)
		{
		}
	}

	public class AccessToken : Java.Lang.Object
	{
		internal readonly string Email;

		internal AccessToken(string userId, string email)
		{
			UserId = userId;
			Email = email;
		}

		public string UserId { get; }
	}

	public class Profile : Java.Lang.Object
	{
		static Profile current;

		internal Profile(string id, string firstName, string lastName)
		{
			Id = id;
			FirstName = firstName;
			LastName = lastName;
		}

		public string Id { get; }
		public string FirstName { get; }
		public string LastName { get; }

		/// <summary>Setting it tells every tracking ProfileTracker (old, new).</summary>
		public static Profile CurrentProfile
		{
			get { return current; }
			set
			{
				var old = current;
				current = value;
				if (old != value)
					foreach (var t in ProfileTracker.Tracking.ToArray())
						t.Changed(old, value);
			}
		}
	}

	/// <summary>Tracks from its creation until StopTracking; disposing it does not stop it.</summary>
	public abstract class ProfileTracker : Java.Lang.Object
	{
		internal static readonly List<ProfileTracker> Tracking = new List<ProfileTracker>();

		protected ProfileTracker()
		{
			StartTracking();
		}

		public bool IsTracking => Tracking.Contains(this);

		public void StartTracking()
		{
			if (!IsTracking)
				Tracking.Add(this);
		}

		public void StopTracking()
		{
			Tracking.Remove(this);
		}

		internal void Changed(Profile oldProfile, Profile currentProfile)
		{
			if (IsTracking)
				OnCurrentProfileChanged(oldProfile, currentProfile);
		}

		protected abstract void OnCurrentProfileChanged(Profile oldProfile, Profile currentProfile);
	}

	public interface IFacebookCallback : IJavaObject, IDisposable
	{
		void OnCancel();
		void OnError(FacebookException error);
		void OnSuccess(Java.Lang.Object result);
	}

	public class FacebookException : System.Exception
	{
	}

	public interface ICallbackManager : IJavaObject, IDisposable
	{
		bool OnActivityResult(int requestCode, int resultCode, Intent data);
	}

	/// <summary>The login here never leaves the activity, so no activity result belongs to it.</summary>
	public static class CallbackManagerFactory
	{
		public static ICallbackManager Create() => new CallbackManager();

		class CallbackManager : Java.Lang.Object, ICallbackManager
		{
			public bool OnActivityResult(int requestCode, int resultCode, Intent data) => false;
		}
	}

	public enum HttpMethod
	{
		Get
	}

	public class FacebookRequestError : Java.Lang.Object
	{
	}

	public class GraphRequestAsyncTask : Java.Lang.Object
	{
	}

	public class GraphResponse : Java.Lang.Object
	{
		internal GraphResponse(JSONObject json)
		{
			JSONObject = json;
		}

		/// <summary>
		/// Always null in this stub; the SDK gives the request's error when one fails.
		/// </summary>
		public FacebookRequestError Error => null;
		public JSONObject JSONObject { get; }
	}

	/// <summary>Answers with the token's user: its id and, when it has one, its e-mail.</summary>
	public class GraphRequest : Java.Lang.Object
	{
		readonly AccessToken token;
		readonly ICallback callback;

		/// <summary>
		/// graphPath, parameters and httpMethod are ignored here, unlike the SDK, which sends them
		/// to the Graph API.
		/// </summary>
		public GraphRequest(AccessToken accessToken, string graphPath, Bundle parameters, HttpMethod httpMethod, ICallback callback)
		{
			token = accessToken;
			this.callback = callback;
		}

		public GraphRequestAsyncTask ExecuteAsync()
		{
			new Handler(Looper.MainLooper).Post(() =>
			{
				var json = new JSONObject();
				json.Put("id", token.UserId);
				if (token.Email != null)
					json.Put("email", token.Email);
				callback?.OnCompleted(new GraphResponse(json));
			});
			return new GraphRequestAsyncTask();
		}

		public interface ICallback : IJavaObject, IDisposable
		{
			void OnCompleted(GraphResponse response);
		}
	}
}

namespace Xamarin.Facebook.Login
{
	public class LoginResult : Java.Lang.Object
	{
		internal LoginResult(AccessToken accessToken)
		{
			AccessToken = accessToken;
		}

		public AccessToken AccessToken { get; }
	}

	public class LoginManager : Java.Lang.Object
	{
		public static LoginManager Instance { get; } = new LoginManager();

		/// <summary>
		/// Clears only the profile here; the SDK also clears the current access token.
		/// </summary>
		public void LogOut()
		{
			Profile.CurrentProfile = null;
		}
	}
}

namespace Xamarin.Facebook.Login.Widget
{
	/// <summary>A click signs in FacebookHost's account: OnSuccess with its token, then (as the SDK fetches it later) Profile.CurrentProfile; with no account, OnCancel.</summary>
	public class LoginButton : Android.Widget.Button
	{
		IFacebookCallback callback;

		public LoginButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (string.IsNullOrEmpty(Text))
				Text = "Log in with Facebook";
			Click += (sender, e) => LogIn();
		}

		/// <summary>
		/// Ignored in this stub; the SDK asks for these permissions at login.
		/// </summary>
		public void SetReadPermissions(params string[] permissions)
		{
		}

		/// <summary>
		/// The callback manager is ignored here; the SDK registers the callback with it.
		/// </summary>
		public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
		{
			this.callback = callback;
		}

		void LogIn()
		{
			var id = FacebookHost.Id;
			if (id == null)
			{
				callback?.OnCancel();
				return;
			}
			string first = FacebookHost.FirstName, last = FacebookHost.LastName;
			callback?.OnSuccess(new LoginResult(new AccessToken(id, FacebookHost.Email)));
			if (Profile.CurrentProfile?.Id != id)
				new Handler(Looper.MainLooper).Post(() => Profile.CurrentProfile = new Profile(id, first, last));
		}
	}
}

namespace Xamarin.Facebook.Share
{
	internal class Placeholder
	{
	}
}

namespace Xamarin.Facebook.Share.Model
{
	internal class Placeholder
	{
	}
}

namespace Xamarin.Facebook.Share.Widget
{
	internal class Placeholder
	{
	}
}
