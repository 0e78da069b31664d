/*
 * Checks what the app shows from start-up to the side menu, each path chosen by options given to
 * the contest server: service off, no network, a host that keeps failing, mandatory and optional
 * updates, empty links. MenuOpen reads the menu state from the screen text. Register prepares
 * accounts over HTTP and can change the e-mail on the server, so the app meets an address it
 * hasn't confirmed. Some tests read or reset static app state (ConcorsoManager links,
 * HostEnvironment.NetworkAvailable) that lives on between tests in the same process.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.Runtime;
using EvtaNix.bl;
using EvtaNix.Libs.Shared;
using Launcher;
using Xunit;

namespace EvtaNix.Tests
{
	/// <summary>Start, Home and its service states, the side menu and the static pages.</summary>
	public class HomeTests
	{
		/// <summary>
		/// The menu line carries an x offset only while the menu is shut; no such line means it is
		/// open.
		/// </summary>
		static bool MenuOpen(string screen) => !screen.Contains("menu_layout x=");

		static void Register(AppSession app, string email, string newEmail = null)
		{
			// BaseAddress ends in "/" so the relative paths below join after /api/.
			using var http = new HttpClient { BaseAddress = new Uri(app.Host + "/api/") };
			// EnsureSuccessStatusCode throws on a failed create, stopping the test before the app
			// is used.
			http.PostAsJsonAsync("utenti", new { email, password = "segreto1", nome = "Mario", cognome = "Rossi", dataNascita = "1980-05-10", authProvider = "local" }).Result.EnsureSuccessStatusCode();
			if (newEmail == null)
				return;
			// Changing the e-mail needs a token, so the account first logs in with its password.
			var login = http.PostAsJsonAsync("auth/token", new { email, password = "segreto1", authProvider = "local" }).Result.Content.ReadAsStringAsync().Result;
			http.DefaultRequestHeaders.Add("Authorization", "Bearer " + JsonDocument.Parse(login).RootElement.GetProperty("data").GetProperty("accessToken").GetString());
			// Only the e-mail changes; the other fields are sent as created.
			http.PutAsJsonAsync("utenti", new { email = newEmail, nome = "Mario", cognome = "Rossi", dataNascita = "1980-05-10" }).Result.EnsureSuccessStatusCode();
		}

		[Fact]
		public void StartShowsSplashThenHomeWhichKeepsTheLinksAndTheDownloadUrl()
		{
			using var app = new AppSession(new[] { "--download-url", "https://example.com/grattapp.apk" });
			var screen = app.Idle("MainActivity");
			Assert.Contains("btnGioca \"GIOCA\"", screen);
			Assert.Contains("btn_login \"ACCEDI\"", screen);
			// The log must show the splash activity before the main one.
			Assert.Matches("activity: SplashActivity[^\n]*\n(.*\n)*activity: MainActivity", app.Log.ToString());
			// Both links are built from the server's own address.
			Assert.Equal(app.Host + "/privacy", ConcorsoManager.linkPrivacy);
			Assert.Equal(app.Host + "/regolamento", ConcorsoManager.linkRegolamento);
			Assert.Equal("https://example.com/grattapp.apk", ApplicationManagerBase.DownloadUrl);
			// A request replaces the one still running; the replaced one's end leaves the new one to finish.
			var replies = new ReceiptsAndPagesTests.Replies();
			AndroidHost.Run(() =>
			{
				// Two requests back to back in one UI-thread action; Assert.Single then requires
				// exactly one reply.
				ApplicationManagerBase.ServiceRequest(replies);
				ApplicationManagerBase.ServiceRequest(replies);
			});
			Assert.IsType<WSService>(Assert.Single(replies.Wait(1)).reply);
		}

		[Fact]
		public void ServiceOffShowsTheOutOfServicePageWhereBackStays()
		{
			// --api-attive false turns the service off on the server.
			using var app = new AppSession(new[] { "--api-attive", "false" });
			Assert.Contains("Servizio momentaneamente non disponibile", app.Until("NoServiceActivity"));
			// Back must not leave the out-of-service page.
			app.Run("back");
			Assert.Contains("activity: NoServiceActivity", app.Screen());
		}

		[Fact]
		public void NoNetworkOrAServerThatKeepsFailingAlsoLeadOutOfService()
		{
			// A static switch; the finally puts it back so later tests have the network again even
			// if this part fails.
			HostEnvironment.NetworkAvailable = false;
			try
			{
				using var app = new AppSession();
				app.Until("NoServiceActivity");
			}
			finally
			{
				HostEnvironment.NetworkAvailable = true;
			}
			var log = new StringWriter();
			// No AppSession here: the shell alone starts, with a data folder of its own and a host
			// at which requests fail.
			var shell = new Shell(new[] { "--data", Path.Combine(Path.GetTempPath(), "evtanix-test-" + Guid.NewGuid().ToString("N")), "--pref", "host=http://127.0.0.1:1/api" }, log);
			shell.Start();
			Assert.Contains("shown:", shell.Run("until NoServiceActivity 20"));
			// The crash-report count fixes the failed /stato requests at four before the
			// out-of-service page.
			Assert.Equal(4, Regex.Matches(log.ToString(), "crash report: .*/stato").Count);
		}

		[Fact]
		public void MandatoryUpdateHasNoIgnoreKeepsBackAndOpensTheDownloadUrl()
		{
			// A minimum of 1.0.1 is above the app's 1.0.0, which makes the update mandatory.
			using var app = new AppSession(new[] { "--versione", "1.0.1", "--versione-minima", "1.0.1", "--download-url", "https://example.com/nuova.apk" });
			var screen = app.Until("AggiornamentoActivity");
			Assert.Contains("btnUpdate", screen);
			Assert.DoesNotContain("btnIgnora", screen);
			app.Run("back");
			Assert.Contains("activity: AggiornamentoActivity", app.Screen());
			// The launcher reports the link it opened as url:.
			Assert.Contains("url: https://example.com/nuova.apk", app.Run("tap btnUpdate"));
		}

		[Fact]
		public void OptionalUpdateIgnoreGoesBackHome()
		{
			// Only a newer version and no minimum, so the update can be ignored.
			using var app = new AppSession(new[] { "--versione", "1.1" });
			Assert.Contains("btnIgnora", app.Until("AggiornamentoActivity"));
			app.Run("tap btnIgnora");
			Assert.Contains("activity: MainActivity", app.Screen());
		}

		[Fact]
		public void MenuOpensAndClosesAndEachButtonReachesItsScreen()
		{
			using var app = new AppSession();
			Assert.False(MenuOpen(app.Idle("MainActivity")));
			app.Run("tap btnMenu");
			Assert.True(MenuOpen(app.Screen()));
			app.Run("tap btnMenu");
			Assert.False(MenuOpen(app.Screen()));
			app.Do("tap btnMenu\ntap btn_giocate");
			// Logged out, My plays asks to log in instead of opening.
			Assert.Contains("dialog: AlertDialog \"GrattApp\" \"Accedi per continuare.\"", app.Screen());
			app.Run("alert positive");
			// Logged out, Play also leads to the login.
			foreach (var (button, activity) in new[] { ("btn_login", "LoginActivity"), ("btn_play", "LoginActivity"), ("btn_premi", "PremiActivity"), ("btn_regolamento", "RegolamentoActivity"),
				("btn_privacy", "PrivacyActivity"), ("btn_contattaci", "ContattiActivity"), ("btn_settings", "SettingsActivity") })
			{
				app.Run("tap " + button);
				app.Idle("activity: " + activity);
				app.Run("back");
				// Each pass reopens the menu after back and expects it open, so coming back must
				// have left it closed.
				app.Run("tap btnMenu");
				Assert.True(MenuOpen(app.Idle("MainActivity")), button);
			}
		}

		[Fact]
		public void HeaderWhenLoggedInShowsNameAndEmailAndLeadsToProfileEditing()
		{
			using var app = new AppSession();
			Register(app, "mario.rossi@example.com");
			app.Idle("MainActivity");
			app.Do("tap btnMenu\ntap btn_login\ntype txtEMail mario.rossi@example.com\ntype txtPassword segreto1\ntap btnAccedi");
			var screen = app.Idle("text_user_name");
			// A login from the menu returns with the menu open.
			Assert.True(MenuOpen(screen));
			Assert.Contains("text_user_name \"Mario Rossi\"", screen);
			Assert.Contains("text_email \"mario.rossi@example.com\"", screen);
			Assert.DoesNotContain("btn_login", screen);
			app.Run("tap user_icon");
			Assert.Contains("email \"mario.rossi@example.com\"", app.Idle("activity: EditProfileActivity"));
			// Logged in, My plays opens the receipt list.
			app.Do("back\ntap btnMenu\ntap btn_giocate");
			app.Idle("activity: ListaScontriniActivity");
		}

		[Fact]
		public void RulesAndPrivacyAlertWithoutALink()
		{
			// The links are static and may still hold values from an earlier session in the
			// process; clearing them by reflection leaves only this server's empty links.
			typeof(ConcorsoManager).GetProperty("linkPrivacy").SetValue(null, null);
			typeof(ConcorsoManager).GetProperty("linkRegolamento").SetValue(null, null);
			using var app = new AppSession(new[] { "--link-privacy", "", "--link-regolamento", "" });
			app.Idle("MainActivity");
			app.Do("tap btnMenu\ntap btn_regolamento");
			// Without a link the page is replaced by an alert.
			Assert.Contains("\"Regolamento non disponibile.\"", app.Screen());
			app.Do("alert positive\ntap btn_privacy");
			Assert.Contains("\"Informativa privacy non disponibile.\"", app.Screen());
			app.Run("alert positive");
			Assert.Contains("activity: MainActivity", app.Screen());
		}

		[Fact]
		public void PrizesAndConfirmEmailPagesLeadHome()
		{
			using var app = new AppSession();
			Register(app, "mario.rossi@example.com", "nuovo.indirizzo@example.com");
			app.Idle("MainActivity");
			app.Do("tap btnMenu\ntap btn_premi");
			Assert.Contains("Gratta e scopri subito se hai vinto", app.Idle("activity: PremiActivity"));
			app.Run("up");
			// Play while logged out opens the login, here with the changed e-mail.
			app.Do("tap btnGioca\ntype txtEMail nuovo.indirizzo@example.com\ntype txtPassword segreto1\ntap btnAccedi");
			Assert.Contains("all'indirizzo (nuovo.indirizzo@example.com) per confermare", app.Idle("activity: ConfermaEmailActivity"));
			// The app stores the new address.
			Assert.Equal("nuovo.indirizzo@example.com", ApplicationManagerBase.EMail);
			app.Run("up");
			app.Idle("activity: MainActivity");
			// Still unconfirmed, Play returns to the confirm page.
			app.Run("tap btnGioca");
			app.Idle("activity: ConfermaEmailActivity");
			app.Run("back");
			Assert.Contains("btnGioca", app.Idle("activity: MainActivity"));
		}
	}
}
