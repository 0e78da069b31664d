/*
 * Android application manager: it holds the font and audio file paths, gives the shared base the
 * Android reachability check, and switches screens by mapping each application state to its
 * activity in SetState. It also logs in with a Facebook access token. The user id, a
 * profile-picture URL and the email, which is fetched asynchronously from the Graph API, go into
 * shared static members before the caller is signalled. A per-installation identifier is created
 * once, written to a private file, read back on later runs and cached in memory.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.Facebook.Login;
using EvtaNix.Libs.Shared;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    public class ApplicationManager : ApplicationManagerBase
    {
        /// <summary>
        /// Fixed paths of the font and audio files. Each is a compile-time constant, so callers get
        /// the literal built in and must be rebuilt if a path changes.
        /// </summary>
        public const string FONT_REGULAR = "Fonts/FuturaStd-Medium.otf";
        public const string FONT_BOLD = "Fonts/FuturaStd-Bold.otf";
        public const string FONT_EXTRABOLD = "Fonts/FuturaStd-ExtraBold.otf";
        public const string FONT_EXTRABOLDITALIC = "Fonts/FuturaStd-ExtraBoldOblique.otf";
        public const string FONT_BOLDITALIC = "Fonts/FuturaStd-BoldOblique.otf";
        public const string FONT_LIGHT = "Fonts/FuturaStd-Light.otf";
        public const string FONT_ITALIC = "Fonts/FuturaStd-MediumOblique.otf";
        public const string FONT_SEMIBOLD = "Fonts/FuturaStd-Heavy.otf";
        public const string AUDIO_GRATTATA = "Audio/grattata.ogg";
        public const string AUDIO_VINCITA = "Audio/Rhythm_in_Alabama.mp3";

        /// <summary>
        /// Sets the inherited reachability and OS members, so the base class works with the Android
        /// connectivity check and the platform name "android".
        /// </summary>
        public ApplicationManager() : base()
        {
            reachability = new EvtaNix.Droid.Reachability();
            OS = "android";
        }

        public override void DisposeEx()
        {
            base.DisposeEx();
        }

        #region GESTIONE STATO

        /// <summary>
        /// Last state requested through SetState. It is written before the activity is started, so
        /// it already names the target screen even if the launch throws.
        /// </summary>
        public static ApplicationStates State { get; private set; }
        /// <summary>
        /// Builds an explicit intent for the state's activity, copies any extras into it first, and
        /// starts it from the given activity. A state with no case leaves the intent without a
        /// target class.
        /// </summary>
        public static void SetState(ApplicationStates state, Activity context, Bundle extras = null)
        {
            State = state;

            // The using block disposes the Java intent wrapper right after StartActivity has been
            // called.
            using (var intent = new Android.Content.Intent())
            {
                if (extras != null)
                    intent.PutExtras(extras);

                switch (state)
                {
                    case ApplicationStates.Home: intent.SetClass(context, typeof(MainActivity));
                        // From any screen other than the splash, ClearTask with NewTask empties
                        // the current task, so MainActivity becomes its only entry and Back does
                        // not return to earlier screens. From the splash the intent is started
                        // without these flags.
                        if (!(context is SplashActivity))
                        {
                            intent.AddFlags(ActivityFlags.ClearTask);
                            intent.AddFlags(ActivityFlags.NewTask);
                        }
                        break;
                    case ApplicationStates.Login: intent.SetClass(context, typeof(LoginActivity)); break;
                    case ApplicationStates.Privacy: intent.SetClass(context, typeof(PrivacyActivity)); break;
                    case ApplicationStates.Register: intent.SetClass(context, typeof(RegisterActivity)); break;
                    case ApplicationStates.ExtraReg: intent.SetClass(context, typeof(ExtraRegActivity)); break;
                    case ApplicationStates.EditProfile: intent.SetClass(context, typeof(EditProfileActivity)); break;
                    case ApplicationStates.Gaming: intent.SetClass(context, typeof(GamingActivity)); break;
                    case ApplicationStates.Scontrino: intent.SetClass(context, typeof(ScontrinoActivity)); break;
                    case ApplicationStates.Giocate: intent.SetClass(context, typeof(GiocateActivity)); break;
                    case ApplicationStates.Codici: intent.SetClass(context, typeof(CodiciActivity)); break;
                    case ApplicationStates.Settings: intent.SetClass(context, typeof(SettingsActivity)); break;
                    case ApplicationStates.RecuperaPassword: intent.SetClass(context, typeof(RecuperaPasswordActivity)); break;
                    case ApplicationStates.DataScontrino: intent.SetClass(context, typeof(DataScontrinoActivity)); break;
                    case ApplicationStates.ListaScontrini: intent.SetClass(context, typeof(ListaScontriniActivity)); break;
                    case ApplicationStates.DettagliScontrino: intent.SetClass(context, typeof(DettagliScontrinoActivity)); break;
                    case ApplicationStates.Esito: intent.SetClass(context, typeof(EsitoActivity)); break;
                    case ApplicationStates.FineGiocate: intent.SetClass(context, typeof(FineGiocateActivity)); break;
                    case ApplicationStates.FineGiocateVincita: intent.SetClass(context, typeof(FineGiocateVincitaActivity)); break;
                    case ApplicationStates.Riepilogo: intent.SetClass(context, typeof(ConfermaActivity)); break;

                    case ApplicationStates.ConfermaEmail: intent.SetClass(context, typeof(ConfermaEmailActivity)); break;

                    case ApplicationStates.Regolamento: intent.SetClass(context, typeof(RegolamentoActivity)); break;

                    case ApplicationStates.NoService: intent.SetClass(context, typeof(NoServiceActivity)); break;
                    
                    case ApplicationStates.Contatti: intent.SetClass(context, typeof(ContattiActivity)); break;

                    case ApplicationStates.Aggiornamento: intent.SetClass(context, typeof(AggiornamentoActivity)); break;

                    case ApplicationStates.Premi: intent.SetClass(context, typeof(PremiActivity)); break;

                    case ApplicationStates.ConfermaPunti: intent.SetClass(context, typeof(ConfermaPuntiActivity)); break;
                    case ApplicationStates.ScaricaPunti: intent.SetClass(context, typeof(ScaricaPuntiActivity)); break;
                }
                context.StartActivity(intent);
            }
        }

        #endregion

        #region CRIP UTILS METHODS

        /// <summary>
        /// Login Tramite partner esterno (FB)
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fromLogin"></param>
        /// <param name="onComplete"></param>
        public static void LoginFacebook(Xamarin.Facebook.AccessToken token, bool fromLogin, EventHandler<bl.FacebookLoginEventArgs> onComplete)
        {
            // A null token is reported through onComplete with inError set, and no static login
            // data is touched.
            if (token == null)
            {
                if (onComplete != null)
                    onComplete(Instance, new bl.FacebookLoginEventArgs { inError = true });

                return;
            }

            // FacebookId and the square profile-picture URL are stored before the Graph call, so
            // they stay set even if that call later fails.
            FacebookId = token.UserId;
            ImgProfileFB = "http://graph.facebook.com/" + FacebookId + "/picture?type=square";

            Xamarin.Facebook.GraphRequest request = null;
            try
            {
                using (var parameters = new Bundle())
                {
                    // Only the email field is requested for the user's own Graph node.
                    parameters.PutString("fields", "email");

                    GraphRequestCallback graphCallback = new GraphRequestCallback();
                    graphCallback.HandleCompleted = delegate(Xamarin.Facebook.GraphResponse response)
                    {
                        // With no callback registered, execution falls through and reads response,
                        // which may be null; that read is inside the try below and leaves EMail
                        // empty.
                        if (response == null || response.Error != null)
                        {
                            // When a callback is registered, a null or failed response is reported
                            // as an error and the handler stops here.
                            if (onComplete != null)
                            {
                                onComplete(Instance, new bl.FacebookLoginEventArgs { inError = true });
                                return;
                            }
                        }

                        try
                        {
                            // A missing JSON body and a missing email key both leave EMail empty.
                            // GetString throws when the key is absent, and the catch below turns
                            // that into an empty string.
                            if (response.JSONObject != null)
                            {
                                EMail = response.JSONObject.GetString("email");
                            }
                            else
                            {
                                EMail = string.Empty;
                            }
                        }
                        catch
                        {
                            EMail = string.Empty;
                        }

                        // Success is reported even when no email was obtained, so an empty EMail
                        // is the only sign that no address came back.
                        if (onComplete != null)
                            onComplete(Instance, new bl.FacebookLoginEventArgs { inError = false });

                    };

                    request = new Xamarin.Facebook.GraphRequest(token, "/" + token.UserId, parameters, Xamarin.Facebook.HttpMethod.Get, graphCallback);
                    // Asynchronous: the result arrives later through graphCallback, not before this
                    // method returns.
                    request.ExecuteAsync();
                }
            }
            catch (System.Exception ex)
            {
                // Failures while building or sending the request are reported to Insights and
                // swallowed. In that case onComplete is not called.
                Xamarin.Insights.Report(ex);
            }
        }
        /// <summary>
        /// Adapts a .NET delegate to the Java GraphRequest callback interface. Deriving from
        /// Java.Lang.Object lets the instance be handed to the Java API.
        /// </summary>
        public class GraphRequestCallback : Java.Lang.Object, Xamarin.Facebook.GraphRequest.ICallback
        {
            public System.Action<Xamarin.Facebook.GraphResponse> HandleCompleted { get; set; }
            public void OnCompleted(Xamarin.Facebook.GraphResponse response)
            {
                // The delegate is copied to a local before the null check, so a reset between the
                // check and the call cannot leave it null.
                var handler = HandleCompleted;
                if (handler != null)
                    handler(response);
            }
        }

        /// <summary>
        /// Runs the base logout first, then also ends the Facebook SDK session.
        /// </summary>
        public override void Logout()
        {
            base.Logout();
            Xamarin.Facebook.Login.LoginManager.Instance.LogOut();
        }
        /// <summary>
        /// Returns the cached identifier. On first use it reads the identifier from a private file,
        /// or creates a random UUID and stores it there, so it stays the same across launches while
        /// the app's private data exists. Any exception returns an empty string.
        /// </summary>
        public override string GetUniqueIdentifier()
        {
            try
            {
                if (string.IsNullOrEmpty(UniqueIdentifier))
                {
                    Java.IO.File dir = ConcorsoApp.Current.GetDir(string.Empty, Android.Content.FileCreationMode.Private);
                    var path = System.IO.Path.Combine(dir.AbsolutePath, "GrattApp.ins");

                    Java.IO.File file = new Java.IO.File(path);
                    if (!file.Exists())
                    {
                        Java.IO.FileOutputStream writer = new Java.IO.FileOutputStream(file);
                        // The id is assigned before it is written. If the write throws, this call
                        // returns an empty string, but later calls return the cached id even
                        // though it was never saved.
                        UniqueIdentifier = Java.Util.UUID.RandomUUID().ToString();
                        writer.Write(Org.Apache.Http.Util.EncodingUtils.GetAsciiBytes(UniqueIdentifier));
                        writer.Flush();
                        writer.Close();
                    }
                    else
                    {
                        var reader = new Java.IO.RandomAccessFile(file, "r");
                        // The whole file is read in one go. Its length is cast to int and the
                        // bytes are decoded as ASCII, matching how they were written.
                        var bytes = new byte[(int)reader.Length()];
                        reader.ReadFully(bytes);
                        reader.Close();
                        UniqueIdentifier = Org.Apache.Http.Util.EncodingUtils.GetAsciiString(bytes);
                    }

                    file = null;
                    dir = null;
                }
            }
            catch
            {
                return String.Empty;
            }
            return UniqueIdentifier;
        }


        #endregion
    }
}
