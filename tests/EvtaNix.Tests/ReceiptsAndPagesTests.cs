/*
 * UI tests that drive the app through scripted AppSession commands and check its textual screen
 * dumps. Register, Receipt, Confirm, PlayWin and Details are steps that the tests chain in order:
 * register, enter a receipt, confirm it, play a card, then inspect My plays. The tests read and
 * reset static state shared by the whole process, such as ConcorsoManager's cached texts and
 * links, ConcorsoApp.concorsoManager and ApplicationManagerBase's fields. ProcessDeath and
 * RecreateAfterProcessDeath clear that state while an activity is re-created, so anything still
 * shown afterwards must come from the saved bundle. Slot and Replies route the simulated
 * web-service replies into a list that the last test waits on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Runtime;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using EvtaNix.Libs.Portable;
using EvtaNix.Libs.Shared;
using EvtaNix.Zensarel.Concorso.Droid;
using Xunit;

namespace EvtaNix.Tests
{
	/// <summary>My plays, the rules, privacy and contact pages, the state kept across re-creation and the simulated replies.</summary>
	public class ReceiptsAndPagesTests
	{
		/// <summary>
		/// Both values are computed once, when the class loads. The list rows show dates as
		/// dd.MM.yy and the details label uses dd/MM/yyyy, so 22 Feb 2017 gives "22.02.17" and
		/// "Giocato il 22/02/2017".
		/// </summary>
		static readonly string Today = DateTime.Today.ToString("dd.MM.yy"), PlayedToday = "Giocato il " + DateTime.Today.ToString("dd/MM/yyyy");

		/// <summary>Registers Mario Rossi through the app's screens; ends on Home with the menu open.</summary>
		static void Register(AppSession app)
		{
			// Waits for the first activity before any tap; otherwise btnMenu might not exist yet.
			app.Idle("MainActivity");
			// Each line is one command. The privacy box must be checked before btnPrivacy is
			// tapped, and "until" waits for the privacy screen that appears after sending.
			app.Do(@"tap btnMenu
				tap btn_login
				tap btnRegistrati
				touch registerDataNascita
				select spYear 90
				tap btnOK
				type registerNome Mario
				type registerCognome Rossi
				type registerMail mario@example.com
				type registerPassword segreto1
				tap btnRegisterSend
				until checkboxPrivacy
				check checkboxPrivacy
				tap btnPrivacy");
			app.Idle("text_email");
		}

		/// <summary>From Home, enters receipt *CODE CD34/EF5/GH6 of today with the plays and prize code PR12, up to the summary.</summary>
		static void Receipt(AppSession app, string code, int plays, bool recreateOnDate = false)
		{
			// Only the first code field varies, so every receipt reads as "*CODE CD34/EF5/GH6" in
			// the list and details.
			app.Do($"tap btnGioca\nuntil btnSi\ntap btnSi\ntype eCod1 {code}\ntype eCod2 CD34\ntype eCod3 EF5\ntype eCod4 GH6\ntap btnAvanti");
			// The re-creation happens on the date screen, before any date is chosen, so it checks
			// that this activity itself comes back.
			if (recreateOnDate)
				Assert.Contains("activity: DataScontrinoActivity", RecreateAfterProcessDeath(app));
			// The date picker is confirmed without a change, and the list assertions then expect
			// today's date. "until" waits for each next form before typing.
			app.Do($"touch dataEdit\ntap btnOK\ntap controllo_data_next_button\nuntil eGiocate\ntype eGiocate {plays}\ntap btnAvanti\nuntil eCod1\ntype eCod1 PR12\ntap btnAvanti");
			app.Idle("btnConferma");
		}

		/// <summary>Confirms the summary and waits for the game's first card.</summary>
		static string Confirm(AppSession app, int plays)
		{
			// Idle returns the screen text once the first card's title appears; callers compare or
			// reuse it.
			app.Run("tap btnConferma");
			return app.Idle("Gioca! 1 di " + plays);
		}

		/// <summary>Reveals the current card (a win: the seeded server's first draws) and closes the win dialog once Fine is enabled.</summary>
		static void PlayWin(AppSession app)
		{
			app.Run("tap btnGrattaSubito");
			// Polls the screen every 100 ms for up to 15 s. The pattern requires nothing after the
			// "FINE" label on that line, so the button's line must carry no extra attributes
			// before it is tapped.
			for (var end = DateTime.UtcNow.AddSeconds(15); !Regex.IsMatch(app.Screen(), "btnFine \"FINE\"(\n|$)"); Thread.Sleep(100))
				Assert.True(DateTime.UtcNow < end, "Fine not enabled");
			app.Run("tap btnFine");
		}

		/// <summary>
		/// Opens a row of My plays and returns the details screen. Row 0 is the receipt entered
		/// last.
		/// </summary>
		static string Details(AppSession app, int row)
		{
			app.Run("item android:list " + row);
			return app.Idle("DettagliScontrinoActivity");
		}

		[Fact]
		public void MyPlaysListsTheReceiptsAndTheDetailsResumeTheGame()
		{
			using var app = new AppSession();
			Register(app);
			app.Run("tap btnMenu");
			Receipt(app, "AB12", 2);
			Confirm(app, 2);
			PlayWin(app);
			// Waits for the second card, then leaves it unplayed.
			app.Do("until Gioca! 2 di 2\nback");
			Receipt(app, "XY98", 2);
			Confirm(app, 2);
			// The second receipt is confirmed but none of its cards is played.
			app.Do("back\ntap btnMenu\ntap btn_giocate");
			// Newest first: XY98 (0 of 2 played) is row 0 and AB12 (1 of 2) is row 1. The
			// remaining-plays label switches between singular and plural, giving "1 GIOCATA
			// RIMASTA" and "2 GIOCATE RIMASTE".
			var list = app.Idle("rows=2");
			Assert.Matches($"row 0\n.*\"\\*XY98 CD34/EF5/GH6\"\n.*\"{Today}\"\n.*\"2 GIOCATE\"\n.*\"0 EFFETTUATE\"\n.*statoScontrino image\n.*\"2 GIOCATE RIMASTE\"", list);
			Assert.Matches($"row 1\n.*\"\\*AB12 CD34/EF5/GH6\"\n.*\"{Today}\"\n.*\"2 GIOCATE\"\n.*\"1 EFFETTUATE\"\n.*statoScontrino image\n.*\"1 GIOCATA RIMASTA\"", list);

			var details = Details(app, 0);
			Assert.Contains("lblDataGiocata \"Nessuna giocata effettuata\"", details);
			Assert.Contains("btnPlay", details);
			app.Run("back");
			details = Details(app, 1);
			Assert.Contains("lblCodScontrino \"*AB12 CD34/EF5/GH6\"", details);
			Assert.Contains($"lblDataGiocata \"{PlayedToday}\"", details);
			// AB12 has already won one card, yet no prize heading shows while plays remain; it
			// appears only after the last play.
			Assert.DoesNotContain("lblHaiVinto", details);
			app.Run("tap btnPlay");
			// The game resumes at the card not played yet: the 10 € one, under the 20 € one already scratched.
			Assert.Matches("lblEsito \"[^\"]*10 €\"\n *Button btnGrattaSubito", app.Idle("Gioca! 2 di 2"));
			PlayWin(app);
			// Finishing the last card of a winning receipt leads to the end-of-game win screen.
			app.Idle("FineGiocateVincitaActivity");
			app.Do("tap btnFine\ntap btnMenu\ntap btn_giocate");
			app.Idle("rows=2");
			details = Details(app, 1);
			// Once every play is done, the play button is gone and both prizes are listed in a
			// two-row list.
			Assert.DoesNotContain("btnPlay", details);
			Assert.Contains("lblValidazione \"Complimenti! Ritira i tuoi premi.\"", details);
			Assert.Matches("\"2 EFFETTUATE\"\n.*lblHaiVinto \"HAI VINTO:\"(\n.*)*rows=2(\n.*)*\"10 €\"(\n.*)*\"20 €\"", details);
		}

		[Fact]
		public void AReceiptNotPlayableAnyMoreWithAValidationErrorShowsBothNoticesAndItsPrizes()
		{
			// These arguments make the simulated server report the receipt as not playable, with
			// verification state 2, which the details show as the not-validated notice.
			using var app = new AppSession("--giocabile", "false", "--stato-verifica", "2");
			Register(app);
			app.Run("tap btnMenu");
			Receipt(app, "AB12", 2);
			Confirm(app, 2);
			PlayWin(app);
			app.Do("until Gioca! 2 di 2\nback\ntap btnMenu\ntap btn_giocate");
			var list = app.Idle("rows=1");
			Assert.Contains("statoScontrino image", list);
			// A receipt that is no longer playable has no remaining-plays label, even with one
			// card unplayed.
			Assert.DoesNotContain("lblGiocateRimaste", list);
			var details = Details(app, 0);
			Assert.DoesNotContain("btnPlay", details);
			// Unlike the first test, the prizes show after only one of two plays, because the
			// receipt is no longer playable.
			Assert.Contains("lblHaiVinto \"HAI VINTO:\"", details);
			Assert.Contains("lblValidazione \"I premi di questo scontrino non sono stati convalidati.\"", details);
			Assert.Contains("lblNonGiocabile \"Questo scontrino non è più giocabile.\"", details);
		}

		/// <summary>
		/// Sets a static property of ConcorsoManager by name. GetProperty finds only public
		/// properties and returns null otherwise, so a wrong name throws here.
		/// </summary>
		static void SetLink(string name, string value) => typeof(ConcorsoManager).GetProperty(name).SetValue(null, value);

		[Fact]
		public void RulesAreFetchedShownThenReusedAndWithoutALinkTheAlertLeadsHome()
		{
			// Clears the cached text so the first visit has to fetch it.
			ConcorsoManager.TestoRegolamento = null;
			using var app = new AppSession();
			app.Idle("MainActivity");
			app.Do("tap btnMenu\ntap btn_regolamento");
			var rules = app.Idle("txtControllerHtml");
			Assert.Contains("activity: RegolamentoActivity", rules);
			Assert.Contains("WebView txtControllerHtml \"Regolamento del concorso", rules);
			// Opened from the menu, the page has no acceptance box, unlike during registration.
			Assert.DoesNotContain("checkboxPrivacy", rules);
			app.Run("tap btnContinue");
			Assert.Contains("activity: MainActivity", app.Idle("MainActivity"));
			// Offline, the next visit shows the text kept from the first.
			app.Do("network off\ntap btnMenu\ntap btn_regolamento");
			Assert.Contains("txtControllerHtml \"Regolamento del concorso", app.Screen());
			Assert.DoesNotContain("dialog:", app.Screen());
			// As after a restart whose saved state had neither the text nor the link.
			ConcorsoManager.TestoRegolamento = null;
			// With neither a cached text nor a link, re-creating the rules page cannot load
			// anything and shows the generic error.
			SetLink("linkRegolamento", null);
			app.Do("network on\nrecreate");
			Assert.Contains("dialog: AlertDialog \"GrattApp\" \"Si è verificato un errore. Riprova più tardi.\"", app.Screen());
			app.Run("alert positive");
			Assert.Contains("activity: MainActivity", app.Idle("MainActivity"));
		}

		[Fact]
		public void PrivacyFromTheMenuShowsTheTextWithoutTheAcceptanceBoxAndContinueGoesHome()
		{
			// Clears the cached privacy text so it is fetched on this visit.
			ConcorsoManager.TestoPrivacy = null;
			using var app = new AppSession();
			app.Idle("MainActivity");
			app.Do("tap btnMenu\ntap btn_privacy");
			var privacy = app.Idle("txtControllerHtml");
			Assert.Contains("WebView txtControllerHtml \"Informativa sulla privacy", privacy);
			Assert.DoesNotContain("checkboxPrivacy", privacy);
			// Here btnPrivacy only continues to Home, because there is no box to accept.
			app.Run("tap btnPrivacy");
			Assert.Contains("activity: MainActivity", app.Idle("MainActivity"));
		}

		[Fact]
		public void ContactUsIsFilledInChecksTheRequiredFieldsAndSendsTheMessage()
		{
			using var app = new AppSession();
			Register(app);
			// The form is pre-filled with the registered name, surname and e-mail.
			var form = app.Do("tap btn_contattaci\nscreen");
			Assert.Contains("txtName \"Mario\"", form);
			Assert.Contains("txtSurname \"Rossi\"", form);
			Assert.Contains("txtEmail \"mario@example.com\"", form);
			// Phone, then message, then e-mail missing: each time the same alert and nothing sent.
			foreach (var fill in new[] { "type txtCell 3331234567", "type txtMessage Non trovo il mio scontrino\ntype txtEmail", "type txtEmail mario@example.com\ntype txtName\ntype txtSurname" })
			{
				Assert.Contains("dialog: AlertDialog \"GrattApp\" \"Compila tutti i campi obbligatori.\"", app.Do("tap btnSend"));
				app.Do("alert positive\n" + fill);
			}
			// Sending succeeds with name and surname empty, so neither is among the required
			// fields.
			app.Run("tap btnSend");
			Assert.Contains("\"Messaggio inviato. Ti risponderemo al più presto.\"", app.Idle("Messaggio inviato"));
			app.Run("alert positive");
			Assert.Contains("activity: MainActivity", app.Idle("MainActivity"));
		}

		/// <summary>Forgets the receipt, the links, the OS tag and the download URL once the activity is gone, as a process death would.</summary>
		sealed class ProcessDeath : Java.Lang.Object, Application.IActivityLifecycleCallbacks
		{
			/// <summary>
			/// Set only when the callback runs, so the caller can prove that the activity really
			/// was destroyed during the re-creation.
			/// </summary>
			public bool Fired;
			public void OnActivityDestroyed(Activity activity)
			{
				Fired = true;
				// Runs after the old activity is destroyed and before the new one is created, so
				// the new one has only the saved bundle to restore from.
				ConcorsoApp.concorsoManager.Clear();
				SetLink("linkPrivacy", null);
				SetLink("linkRegolamento", null);
				ApplicationManagerBase.OS = null;
				ApplicationManagerBase.DownloadUrl = null;
			}
			public void OnActivityCreated(Activity activity, Bundle savedInstanceState) { }
			public void OnActivityPaused(Activity activity) { }
			public void OnActivityResumed(Activity activity) { }
			public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }
			public void OnActivityStarted(Activity activity) { }
			public void OnActivityStopped(Activity activity) { }
		}

		/// <summary>Re-creates the current activity with its saved bundle after the app's state is forgotten; returns the screen.</summary>
		static string RecreateAfterProcessDeath(AppSession app)
		{
			var death = new ProcessDeath();
			// Captures the values before they are cleared; the check after re-creation needs them.
			var kept = (ConcorsoManager.linkPrivacy, ConcorsoManager.linkRegolamento, ApplicationManagerBase.OS, ApplicationManagerBase.DownloadUrl);
			// Registration and unregistration run on the Android host thread. Unregistering right
			// after the re-creation keeps later activities from losing their state.
			AndroidHost.Run(() => ConcorsoApp.Current.RegisterActivityLifecycleCallbacks(death));
			app.Run("recreate");
			AndroidHost.Run(() => ConcorsoApp.Current.UnregisterActivityLifecycleCallbacks(death));
			Assert.True(death.Fired);
			// Equal values prove that the links, the OS tag and the download URL were restored
			// from the bundle.
			Assert.Equal(kept, (ConcorsoManager.linkPrivacy, ConcorsoManager.linkRegolamento, ApplicationManagerBase.OS, ApplicationManagerBase.DownloadUrl));
			return app.Idle("activity:");
		}

		/// <summary>
		/// Drops everything before the first newline, so comparisons ignore the first line. A
		/// screen without a newline makes Substring(-1) throw.
		/// </summary>
		static string Views(string screen) => screen.Substring(screen.IndexOf('\n'));

		[Fact]
		public void TheSummaryDateGameAndDetailsComeBackFromTheSavedBundle()
		{
			using var app = new AppSession();
			Register(app);
			app.Run("tap btnMenu");
			Receipt(app, "AB12", 2, recreateOnDate: true);
			var summary = app.Screen();
			Assert.Contains("lblCod \"*AB12 CD34/EF5/GH6\"", summary);
			// The summary must look the same after the forgotten state is restored from the
			// bundle.
			Assert.Equal(Views(summary), Views(RecreateAfterProcessDeath(app)));
			var game = Confirm(app, 2);
			Assert.Equal(Views(game), Views(RecreateAfterProcessDeath(app)));
			PlayWin(app);
			app.Do("until Gioca! 2 di 2\nback\ntap btnMenu\ntap btn_giocate");
			app.Idle("rows=1");
			var details = Details(app, 0);
			Assert.Contains("btnPlay", details);
			Assert.Equal(Views(details), Views(RecreateAfterProcessDeath(app)));
			// The receipt restored by the details screen still carries both plays.
			Assert.Equal(2, ConcorsoApp.concorsoManager.curScontrino.giocate.Count);
		}

		[Fact]
		public void TheSavedBundleCarriesEveryFieldOfTheReceiptAndItsPlays()
		{
			using var app = new AppSession();
			app.Idle("MainActivity");
			// Every field is set to a non-default value, so a field left out of the bundle would
			// change the JSON.
			var play = new InfoEstrazione { id = 7, data = "2017-02-22 18:05:00", vincita = true, giocata = true, premio = "Buono spesa", premioDescrizioneGiocata = "un buono spesa da", premioValore = 20, premioRitiroImmediato = true, link1 = "l1", link2 = "l2" };
			var receipt = new TScontrino { id = 3, data = "2017-02-22", dataPrimaGiocata = "2017-02-22 18:05:00", codControllo = "AB12CD34EF5GH6", codPremio = "PR12", codDispositivo = "dev", giocateTotali = 2, giocateEffettuate = 1, vincite = true, giocabile = true, premiValidati = TValidazioneScontrino.Errore, giocate = new List<InfoEstrazione> { play, new InfoEstrazione { id = 8 } } };
			// The restored object is a different instance, so comparing the JSON checks every
			// serialized field at once.
			string Json(object o) => Newtonsoft.Json.JsonConvert.SerializeObject(o);
			var saved = Json(receipt);
			var bundle = new Bundle();
			AndroidHost.Run(() =>
			{
				ConcorsoApp.concorsoManager.curScontrino = receipt;
				// Saves, clears and loads on the host thread, so the receipt in memory afterwards
				// can only come from the bundle.
				ConcorsoApp.SaveInstanceState(bundle);
				ConcorsoApp.concorsoManager.Clear();
				ConcorsoApp.LoadInstanceState(bundle);
			});
			var back = ConcorsoApp.concorsoManager.curScontrino;
			Assert.Equal(saved, Json(back));
			// Without a receipt only the links and tags are written, and loading keeps the receipt in memory.
			var empty = new Bundle();
			AndroidHost.Run(() =>
			{
				// Saving after Clear writes no receipt, so loading from this bundle must leave in
				// memory the receipt set just before.
				ConcorsoApp.concorsoManager.Clear();
				ConcorsoApp.SaveInstanceState(empty);
				ConcorsoApp.concorsoManager.curScontrino = receipt;
				ConcorsoApp.LoadInstanceState(empty);
			});
			Assert.Same(receipt, ConcorsoApp.concorsoManager.curScontrino);
			// The link is stored under the key "ConcorsoManager.linkRegolamento", e.g. host +
			// "/regolamento".
			Assert.Equal(app.Host + "/regolamento", empty.GetString("ConcorsoManager.linkRegolamento"));
		}

		/// <summary>Registers a delegate in the managers' shared slot, as every request method does.</summary>
		internal sealed class Slot : ApplicationManagerBase
		{
			/// <summary>
			/// Must be called before the simulated requests so that their replies reach Replies.
			/// </summary>
			public static void Register(IWSDelegate d) => WSDelegate = d;
		}

		internal sealed class Replies : IWSDelegate
		{
			/// <summary>
			/// Records successes and info errors in arrival order. The callbacks and Wait lock the
			/// list because replies can arrive on another thread. The remaining callbacks ignore
			/// their input.
			/// </summary>
			public readonly List<(bool ok, IWSInfoEntity reply)> All = new List<(bool, IWSInfoEntity)>();
			public void ResponseSuccess(IWSInfoEntity response, bool hideLoader = true) { lock (All) All.Add((true, response)); }
			public void ResponseInfoError(IWSInfoEntity response) { lock (All) All.Add((false, response)); }
			public void StringResponseSuccess<T>(string response) where T : IWSInfoEntity { }
			public void ResponseError<T>(WSErrorModel error, bool showError = true, string tag = "") where T : IWSInfoEntity { }
			public void TokenUpdateSuccess<T>() where T : IWSInfoEntity { }
			public void AuthorizationError() { }
			public void NoConnection() { }
			public void ByteResponseSuccess(IWSInfoEntity info, byte[] byteArray) { }
			public void ReportError(Exception e, Dictionary<string, string> dictionary = null) { }

			/// <summary>
			/// Polls every 100 ms and returns a copy once at least count replies are in, which can
			/// be more than count. It fails after 20 s.
			/// </summary>
			public List<(bool ok, IWSInfoEntity reply)> Wait(int count)
			{
				for (var end = DateTime.UtcNow.AddSeconds(20); ; Thread.Sleep(100))
					lock (All)
					{
						if (All.Count >= count)
							return All.ToList();
						Assert.True(DateTime.UtcNow < end, "no simulated reply");
					}
			}
		}

		[Fact]
		public void SimulatedRepliesAreFilledAndHandedToTheDelegateAndLoginNeedsTheSimulatedRegistration()
		{
			using var app = new AppSession();
			app.Idle("MainActivity");
			var replies = new Replies();
			var manager = ApplicationManagerBase.Instance;
			AndroidHost.Run(() =>
			{
				Slot.Register(replies);
				// Three requests: service status, a receipt with 3 plays, and a registration that
				// later logins depend on.
				WebServerManager.SimulateRequest<WSService>(manager);
				WebServerManager.SimulateRequest<WSScontrino>(manager, new WSDatiScontrinoJson { giocate = 3 });
				WebServerManager.SimulateRequest<WSRegistrazione>(manager, new WSRegistrazioneJson("sara@example.com", "segreto1", "Sara", "Bianchi", "1990-01-02", "", null, "local", true));
			});
			var first = replies.Wait(3);
			Assert.All(first, r => Assert.True(r.ok));
			var service = Assert.Single(first.Select(r => r.reply).OfType<WSService>());
			Assert.True(service.apiAttive);
			Assert.Equal("1.0.0", service.versione);
			var plays = Assert.Single(first.Select(r => r.reply).OfType<WSScontrino>()).giocate.data;
			Assert.Equal(3, plays.Length);
			// Each simulated play's prize value is one of 10, 20, 30 or 40.
			Assert.All(plays, p => Assert.Contains(p.premioValore, new[] { 10, 20, 30, 40 }));
			Assert.Single(first.Select(r => r.reply).OfType<WSRegistrazione>());
			// The simulated registration stores the e-mail and name in ApplicationManagerBase's
			// static fields.
			Assert.Equal(("sara@example.com", "Sara"), (ApplicationManagerBase.EMail, ApplicationManagerBase.Nome));
			AndroidHost.Run(() =>
			{
				// The right password and a wrong one. Only the password used at registration is
				// accepted.
				WebServerManager.SimulateRequest<WSLogin>(manager, new WSLoginJson("sara@example.com", "segreto1", "local", null));
				WebServerManager.SimulateRequest<WSLogin>(manager, new WSLoginJson("sara@example.com", "sbagliata", "local", null));
			});
			// Skip(3) drops the first three replies, leaving only the two logins.
			var logins = replies.Wait(5).Skip(3).ToList();
			var ok = (WSLogin)Assert.Single(logins, r => r.ok).reply;
			Assert.Equal(("0123456789", "Sara", "Bianchi"), (ok.accessToken, ok.nome, ok.cognome));
			var refused = Assert.Single(logins, r => !r.ok).reply;
			// The refused login comes back as an info error with status 403.
			Assert.Equal(403, refused.status_code);
		}
	}
}
