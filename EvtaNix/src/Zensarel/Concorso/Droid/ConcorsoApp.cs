/*
 * Android application object that sets up process-wide state and saves and restores concorso data
 * across activity re-creation. OnCreate fills the static properties (default shared preferences,
 * the three managers) and initialises Insights, the Calligraphy default font and the Facebook SDK;
 * OnTerminate disposes the managers and clears the properties. The class registers itself for
 * activity lifecycle callbacks so CrossCurrentActivity follows the activity most recently created,
 * started or resumed. SaveInstanceState and LoadInstanceState flatten the static links and the
 * current curScontrino, with its giocate list, into Bundle keys and rebuild them;
 * PageControllerBase calls both, and their keys must stay identical.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Runtime;
using Android.Content;
using Android.OS;
using UK.CO.Chrisjenx.Calligraphy;
using Android.Preferences;
using EvtaNix.Libs.Shared;
using Xamarin;
using EvtaNix.bl;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Application]
    public class ConcorsoApp : Application, Application.IActivityLifecycleCallbacks
    {
        public const string InsightApiKey = "YOUR_INSIGHTS_API_KEY";

		/// <summary>
		/// Set by the runtime constructor below and cleared in OnTerminate, so it is null before
		/// the application object exists and after termination.
		/// </summary>
		public static ConcorsoApp Current { get; private set; }
        /// <summary>
        /// These statics are null until OnCreate runs, so any reader that runs earlier sees null.
        /// </summary>
        public static ISharedPreferences preferences {get;set;}
        public static ApplicationManager appManager { get; set; }
        public static ConcorsoManager concorsoManager { get; private set; }
        public static AudioManager audioManager { get; private set; }

        /// <summary>
        /// When true, SaveInstanceState skips writing curScontrino; LoadInstanceState resets it to
        /// false at its end.
        /// </summary>
        static bool SavedInstanceState = false;
		/// <summary>
		/// Xamarin.Android calls this (IntPtr, JniHandleOwnership) constructor to create the
		/// managed peer of the Java application object.
		/// </summary>
		public ConcorsoApp(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
			: base(handle, transfer)
		{
			Current = this;
		}

		public override void OnCreate()
		{
			base.OnCreate();

            // Registering itself makes the OnActivity* methods below run for every activity in the
            // process.
            this.RegisterActivityLifecycleCallbacks(this);

			Insights.Initialize(InsightApiKey, this, false);
            preferences = PreferenceManager.GetDefaultSharedPreferences(this);
            appManager = new ApplicationManager();
            concorsoManager = new ConcorsoManager();
            audioManager = new AudioManager();
			// Initialize Calligraphy
			CalligraphyConfig.InitDefault(new CalligraphyConfig.Builder()
													 .SetDefaultFontPath("Fonts/FuturaStd-Medium.otf")
													 .SetFontAttrId(Resource.Attribute.fontPath)
													 .Build());

            Xamarin.Facebook.FacebookSdk.SdkInitialize(this.ApplicationContext);
		}

		public override void OnTerminate()
		{
            // Callbacks are unregistered first, so no lifecycle callback runs while the statics
            // are being torn down.
            this.UnregisterActivityLifecycleCallbacks(this);
			Current = null;
            preferences.Dispose();
            preferences = null;
			// Each manager is null-checked and then nulled, so it is disposed only once even if
			// this code runs again.
			if (appManager != null)
			{
				appManager.DisposeEx();
				appManager = null;
			}
            if (concorsoManager != null)
            {
                concorsoManager.DisposeEx();
                concorsoManager = null;
            }

            if (audioManager != null)
            {
                audioManager.DisposeEx();
                audioManager = null;
            }

            base.OnTerminate();
		}

        #region IActivityLifecycleCallbacks implementation

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        { 
            // Created, started and resumed all point CrossCurrentActivity at the activity, so
            // plugin calls target the one in front; the empty callbacks leave it unchanged.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }
        #endregion

        /// <summary>
        /// Looks up a string resource by its name in this package. A null name or a name
        /// GetIdentifier does not know gives id 0 and returns an empty string, never null;
        /// "app_name" returns the text of Resource.String.app_name.
        /// </summary>
        public string GetStringFromResourceName(string resourceName)
        {
            string toReturn = string.Empty;

            int stringId = (resourceName != null)?Resources.GetIdentifier(resourceName, "string", PackageName):0;
                
            if (stringId != 0)
            {
                toReturn = GetString(stringId);
            }

            return toReturn;
        }

        /// <summary>
        /// Only non-empty links are written, so a key that is absent reads back as null in
        /// LoadInstanceState. Each giocata i is stored under "curScontrino_estrazione_" + i plus a
        /// field suffix; the id of the second entry goes under "curScontrino_estrazione_1_id".
        /// </summary>
        public static void SaveInstanceState(Bundle b)
        { 
            
			if (!string.IsNullOrEmpty(ConcorsoManager.linkPrivacy))
			{
				b.PutString("ConcorsoManager.linkPrivacy", ConcorsoManager.linkPrivacy);
			}

			if (!string.IsNullOrEmpty(ConcorsoManager.linkRegolamento))
			{
				b.PutString("ConcorsoManager.linkRegolamento", ConcorsoManager.linkRegolamento);
			}

			if (!string.IsNullOrEmpty(ApplicationManagerBase.DownloadUrl))
			{
                b.PutString("AppManager.DownloadUrl", ApplicationManagerBase.DownloadUrl);
			}

			if (!string.IsNullOrEmpty(ApplicationManagerBase.ImgProfileFB))
			{
				b.PutString("AppManager.ImgProfileFB", ApplicationManagerBase.ImgProfileFB);
			}

			if (!string.IsNullOrEmpty(ApplicationManagerBase.OS))
			{
				b.PutString("AppManager.OS", ApplicationManagerBase.OS);
			}

            // On this early return the "curScontrino" flag is never written, and LoadInstanceState
            // reads it as false and rebuilds nothing.
            if (concorsoManager == null || concorsoManager.curScontrino == null || SavedInstanceState)
            { 
                return;
            }

            b.PutBoolean("curScontrino", true);
			b.PutInt("curScontrino_id", concorsoManager.curScontrino.id);
			b.PutString("curScontrino_data", concorsoManager.curScontrino.data);
            b.PutString("curScontrino_dataPrimaGiocata", concorsoManager.curScontrino.dataPrimaGiocata);
			b.PutString("curScontrino_codControllo", concorsoManager.curScontrino.codControllo);
            b.PutString("curScontrino_codPremio", concorsoManager.curScontrino.codPremio);
            b.PutString("curScontrino_codDispositivo", concorsoManager.curScontrino.codDispositivo);
			b.PutInt("curScontrino_giocateTotali", concorsoManager.curScontrino.giocateTotali);
			b.PutInt("curScontrino_giocateEffettuate", concorsoManager.curScontrino.giocateEffettuate);
			b.PutBoolean("curScontrino_vincite", concorsoManager.curScontrino.vincite);
			b.PutBoolean("curScontrino_giocabile", concorsoManager.curScontrino.giocabile);
            // The enum is stored as its int value; LoadInstanceState casts it back to
            // TValidazioneScontrino.
            b.PutInt("curScontrino_premiValidati", (int)concorsoManager.curScontrino.premiValidati);

            if (concorsoManager.curScontrino.giocate != null)
            {
                // The count is written so the loader knows how many prefixed entries to read; a
                // null list is saved as 0.
                b.PutInt("curScontrino_giocateCount", concorsoManager.curScontrino.giocate.Count);
                for (int i = 0; i < concorsoManager.curScontrino.giocate.Count; i++)
                {
                    InfoEstrazione giocata = concorsoManager.curScontrino.giocate[i];
                    string prefix = "curScontrino_estrazione_" + i;
                    b.PutInt(prefix + "_id", giocata.id);
                    b.PutString(prefix + "_data", giocata.data);
                    b.PutBoolean(prefix + "_vincita", giocata.vincita);
                    b.PutBoolean(prefix + "_giocata", giocata.giocata);
                    b.PutString(prefix + "_premio", giocata.premio);
                    b.PutString(prefix + "_premioDescrizioneGiocata", giocata.premioDescrizioneGiocata);
                    b.PutInt(prefix + "_premioValore", giocata.premioValore);
                    b.PutBoolean(prefix + "_premioRitiroImmediato", giocata.premioRitiroImmediato);
                    b.PutString(prefix + "_link1", giocata.link1);
                    b.PutString(prefix + "_link2", giocata.link2);
                }
            } else
            {
                b.PutInt("curScontrino_giocateCount", 0);
            }
        }

        /// <summary>
        /// Privacy and regolamento go through their setters even when the key is missing (null).
        /// The next three values overwrite the statics only when non-empty, so the current values
        /// survive a bundle that lacks them.
        /// </summary>
        public static void LoadInstanceState(Bundle b)
        { 
			ConcorsoManager.SetPrivacy(b.GetString("ConcorsoManager.linkPrivacy"));

            ConcorsoManager.SetRegolamento(b.GetString("ConcorsoManager.linkRegolamento"));

			string link = b.GetString("AppManager.DownloadUrl");
			if (!string.IsNullOrEmpty(link))
			{
                ApplicationManagerBase.DownloadUrl = link;
			}

			link = b.GetString("AppManager.ImgProfileFB");
			if (!string.IsNullOrEmpty(link))
			{
				ApplicationManagerBase.ImgProfileFB = link;
			}

			link = b.GetString("AppManager.OS");
			if (!string.IsNullOrEmpty(link))
			{
				ApplicationManagerBase.OS = link;
			}

            // GetBoolean returns false for a missing key, so a bundle saved with no curScontrino
            // leaves concorsoManager untouched.
            bool found = b.GetBoolean("curScontrino");

            if (!found)
            { 
                return;
            }

            // Needs concorsoManager to exist already (set in OnCreate). The manager is cleared
            // before a new curScontrino is built from the bundle.
            concorsoManager.Clear();
            concorsoManager.curScontrino = new TScontrino();
            concorsoManager.curScontrino.id = b.GetInt("curScontrino_id");
            concorsoManager.curScontrino.data = b.GetString("curScontrino_data");
            concorsoManager.curScontrino.dataPrimaGiocata = b.GetString("curScontrino_dataPrimaGiocata");
            concorsoManager.curScontrino.codControllo = b.GetString("curScontrino_codControllo");
            concorsoManager.curScontrino.codPremio = b.GetString("curScontrino_codPremio");
            concorsoManager.curScontrino.codDispositivo = b.GetString("curScontrino_codDispositivo");
            concorsoManager.curScontrino.giocateTotali = b.GetInt("curScontrino_giocateTotali");
            concorsoManager.curScontrino.giocateEffettuate = b.GetInt("curScontrino_giocateEffettuate");
            concorsoManager.curScontrino.vincite = b.GetBoolean("curScontrino_vincite");
            concorsoManager.curScontrino.giocabile = b.GetBoolean("curScontrino_giocabile");
            concorsoManager.curScontrino.premiValidati = (TValidazioneScontrino)b.GetInt("curScontrino_premiValidati");

            int giocateCount = b.GetInt("curScontrino_giocateCount");
            // A list is always created, so a curScontrino saved with null giocate comes back with
            // an empty list, not null.
            concorsoManager.curScontrino.giocate = new System.Collections.Generic.List<InfoEstrazione>();
            for (int i = 0; i < giocateCount;i++)
            {
                InfoEstrazione info = new InfoEstrazione();

                string prefix = "curScontrino_estrazione_" + i;

                info.id = b.GetInt(prefix + "_id");
                info.data = b.GetString(prefix + "_data");
                info.vincita = b.GetBoolean(prefix + "_vincita");
                info.giocata = b.GetBoolean(prefix + "_giocata");
                info.premio = b.GetString(prefix + "_premio");
                info.premioDescrizioneGiocata = b.GetString(prefix + "_premioDescrizioneGiocata");
                info.premioValore = b.GetInt(prefix + "_premioValore");
                info.premioRitiroImmediato = b.GetBoolean(prefix + "_premioRitiroImmediato");
                info.link1 = b.GetString(prefix + "_link1");
                info.link2 = b.GetString(prefix + "_link2");

                concorsoManager.curScontrino.giocate.Add(info);
            }

            SavedInstanceState = false;
        }
    }
}
