/*
 * Drives the account screens end to end through AppSession launcher commands, then checks each
 * outcome in two places: the static ApplicationManagerBase fields the app fills, and the server's
 * own record, read back over HTTP by logging in with Token. Seed and Api set up accounts and
 * avatars on the server before the app is touched, so the app has to fetch them. View checks go
 * through Find and OnUi, which run on the UI thread via AndroidHost.Run. Each test owns its
 * AppSession, and the two tests that start the app twice hand DataDirectory from the first session
 * to the second.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.Graphics.Drawable;
using Android.Views;
using Android.Widget;
using EvtaNix.Libs.Shared;
using Xunit;

namespace EvtaNix.Tests
{
	/// <summary>Jobs 4-10 and 18: registration, login, Facebook, password reset, settings, profile and its picture, token renewal.</summary>
	public class AccountTests
	{
		/// <summary>
		/// Screen text of the side menu while it sits at x -1080, off the screen; its absence just
		/// after login or logout shows that the menu was left open.
		/// </summary>
		const string Closed = "menu_layout x=-1080";

		/// <summary>Waits until the screen shows the text and no progress dialog (at most 20 s more).</summary>
		static string Idle(AppSession app, string text) => app.Idle(text, loadingSeconds: 20);

		/// <summary>Taps, reads the alert with the message and closes it.</summary>
		static void Alert(AppSession app, string tap, string message)
		{
			app.Run("tap " + tap);
			// Some messages only appear after a server round trip, so the alert is waited for
			// (Until's 10 s default) rather than read from the tap's output.
			app.Until(message);
			// The alert is closed before returning, so the next type or tap reaches the form and
			// not the dialog.
			app.Run("alert positive");
		}

		/// <summary>
		/// touch opens the picker on the given field; spYear is chosen by its index counted from
		/// 1900, so 1990 selects entry 90.
		/// </summary>
		static void PickYear(AppSession app, string field, int year) => app.Do($"touch {field}\nselect spYear {year - 1900}\ntap btnOK");

		/// <summary>
		/// Makes a new HttpClient for each call and sends synchronously; path goes after Host +
		/// "/api", a null body sends no content, and a token adds a Bearer header.
		/// </summary>
		static JsonNode Api(AppSession app, HttpMethod method, string path, object body, string token = null)
		{
			using var client = new HttpClient();
			var request = new HttpRequestMessage(method, app.Host + "/api" + path) { Content = body == null ? null : JsonContent.Create(body) };
			if (token != null)
				request.Headers.Add("Authorization", "Bearer " + token);
			// The reply is parsed whatever its status, so callers index into whatever JSON comes
			// back.
			return JsonNode.Parse(client.Send(request).Content.ReadAsStringAsync().Result);
		}

		/// <summary>
		/// Returns the login reply's "data" node, which the tests read both for accessToken and for
		/// the stored user fields (id, nome, cognome, img, emailVerificata); the default password
		/// is the one Seed and LogIn use.
		/// </summary>
		static JsonNode Token(AppSession app, string email, string password = "segreta1") => Api(app, HttpMethod.Post, "/auth/token", new { email, password })["data"];

		/// <summary>
		/// Creates a local account, Mario Rossi born 1990-03-05, with no token and no app step; the
		/// app later shows that birthday as 05/03/1990.
		/// </summary>
		static void Seed(AppSession app, string email) => Api(app, HttpMethod.Post, "/utenti", new { email, password = "segreta1", nome = "Mario", cognome = "Rossi", dataNascita = "1990-03-05", authProvider = "local" });

		/// <summary>
		/// Starts from Home, either through Play or through the menu; the wait target differs
		/// because a login from Play ends on ConfermaPuntiActivity, while a menu login returns Home
		/// with the header filled.
		/// </summary>
		static void LogIn(AppSession app, string email, bool fromPlay = false)
		{
			Idle(app, "MainActivity");
			app.Do((fromPlay ? "tap btnGioca" : "tap btnMenu\ntap btn_login") + $"\ntype txtEMail {email}\ntype txtPassword segreta1\ntap btnAccedi");
			Idle(app, fromPlay ? "ConfermaPuntiActivity" : "text_user_name");
		}

		static T OnUi<T>(Func<T> f)
		{
			// r is read after Run returns, so this depends on Run having finished f by then.
			T r = default;
			AndroidHost.Run(() => r = f());
			return r;
		}

		/// <summary>
		/// The id name is resolved through HostEnvironment.ResourceId in the "Id" class and
		/// searched from the current activity's content view; a name not on screen gives null.
		/// </summary>
		static View Find(string id) => OnUi(() => AndroidHost.ContentView(AndroidHost.CurrentActivity).FindViewById<View>(HostEnvironment.ResourceId("Id", id)));

		static string Png()
		{
			// The Guid gives each picture its own file; the files are not removed.
			var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "evtanix-pic-" + Guid.NewGuid().ToString("N") + ".png");
			using (var s = File.Create(path))
				Bitmap.CreateBitmap(640, 400, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Png, 100, s);
			return path;
		}

		static void FillRegister(AppSession app, string email)
		{
			// Every field but the birthday, which goes through the picker.
			app.Do($"type registerNome Gino\ntype registerCognome Blu\ntype registerMail {email}\ntype registerPassword segreta1");
			PickYear(app, "registerDataNascita", 1990);
		}

		[Fact]
		public void RegisterByEmail_ChecksThenPrivacyBoxThenLoggedInWithTheMenuOpen()
		{
			using var app = new AppSession();
			Idle(app, "MainActivity");
			app.Do("tap btnMenu\ntap btn_login\ntap btnRegistrati");
			// The first send is with the form empty; each later alert tests one field while the
			// others are valid.
			Alert(app, "btnRegisterSend", "Compila tutti i campi.");
			FillRegister(app, "gino.blu@example.com");
			// Ten years back from the current year is under age on any day of the year.
			PickYear(app, "registerDataNascita", DateTime.Today.Year - 10);
			Alert(app, "btnRegisterSend", "Devi essere maggiorenne");
			// The year is set back so the next alerts test the e-mail and then the password alone.
			PickYear(app, "registerDataNascita", 1990);
			app.Run("type registerMail gino.blu@");
			Alert(app, "btnRegisterSend", "Indirizzo e-mail non valido.");
			app.Do("type registerMail gino.blu@example.com\ntype registerPassword abc12");
			// "abc12" has five characters, one short of six.
			Alert(app, "btnRegisterSend", "almeno 6 caratteri");
			app.Do("type registerPassword segreta1\ntap btnRegisterSend");
			Idle(app, "checkboxPrivacy");
			app.Run("tap btnPrivacy");
			// With the box unchecked, tapping btnPrivacy leaves the privacy page up and must have
			// scrolled txtControllerScroll away from its top.
			Assert.Contains("PrivacyActivity", app.Screen());
			Assert.True(Find("txtControllerScroll").ScrollY > 0);
			app.Do("check checkboxPrivacy\ntap btnPrivacy");
			var home = Idle(app, "text_user_name \"Gino Blu\"");
			Assert.DoesNotContain(Closed, home);
			Assert.Equal("gino.blu@example.com", ApplicationManagerBase.EMail);
			Assert.EndsWith("/1990", ApplicationManagerBase.Birthday);
			// The user id the app stored must be the one the server returns for the same e-mail.
			Assert.Equal(ApplicationManagerBase.UserId, (string)Token(app, "gino.blu@example.com")["id"]);
		}

		[Fact]
		public void LogInByEmail_ChecksWrongPasswordAndUnknownAccountThenHomeWithTheMenuOpen()
		{
			using var app = new AppSession();
			Seed(app, "mario.rossi@example.com");
			Idle(app, "MainActivity");
			app.Do("tap btnMenu\ntap btn_login");
			Alert(app, "btnAccedi", "Inserisci e-mail e password.");
			app.Do("type txtEMail mario.rossi@\ntype txtPassword segreta1");
			Alert(app, "btnAccedi", "Inserisci un indirizzo e-mail valido.");
			app.Do("type txtEMail mario.rossi@example.com\ntype txtPassword abc");
			// "abc" is three characters, under six.
			Alert(app, "btnAccedi", "almeno 6 caratteri");
			app.Run("type txtPassword sbagliata");
			Alert(app, "btnAccedi", "E-mail o password non corretti");
			app.Do("type txtEMail nessuno@example.com\ntype txtPassword segreta1");
			Alert(app, "btnAccedi", "Account non trovato");
			// None of the failed attempts may leave the app logged in.
			Assert.False(ApplicationManagerBase.IsLogged);
			// Only the e-mail is retyped; the password field still holds segreta1 from the
			// unknown-account attempt.
			app.Do("type txtEMail mario.rossi@example.com\ntap btnAccedi");
			Assert.DoesNotContain(Closed, Idle(app, "text_email \"mario.rossi@example.com\""));
			// The server's 1990-03-05 is kept as day/month/year.
			Assert.Equal("05/03/1990", ApplicationManagerBase.Birthday);
			// The seeded account has no avatar, so the login writes no picture file.
			Assert.False(File.Exists(ApplicationManagerBase.GetImgProfileFullPath()));
		}

		[Fact]
		public void LogInFromPlay_DownloadsTheAvatarAndGoesOnToPlay()
		{
			using var app = new AppSession();
			Seed(app, "mario.rossi@example.com");
			// The avatar goes straight to the server as base64 with the account's own access
			// token, so the login has a picture to download.
			Api(app, HttpMethod.Post, "/utenti/avatar", new { img = Convert.ToBase64String(File.ReadAllBytes(Png())) }, (string)Token(app, "mario.rossi@example.com")["accessToken"]);
			LogIn(app, "mario.rossi@example.com", true);
			// The 640 x 400 upload ends up as a 256 x 256 file.
			using (var saved = BitmapFactory.DecodeFile(ApplicationManagerBase.GetImgProfileFullPath()))
				Assert.Equal((256, 256), (saved.Width, saved.Height));
			Assert.Equal("Mario", ApplicationManagerBase.Nome);
		}

		[Fact]
		public void Facebook_NewAccountGivesItsDataAndRegistersThenLogsIn()
		{
			using var app = new AppSession();
			// With no Facebook account set, the first tap must end in the alert.
			Xamarin.Facebook.FacebookHost.SetAccount(null, null, null, null);
			Idle(app, "MainActivity");
			app.Do("tap btnMenu\ntap btn_login");
			Alert(app, "btnFacebook", "Accesso non riuscito");
			// This facebook command gives an id and a name but no e-mail, which is why
			// ExtraRegActivity asks for one.
			app.Do("facebook 1001 Luca Verdi\ntap btnFacebook");
			var extra = Idle(app, "ExtraRegActivity");
			Assert.Contains("extraregMail", extra);
			// Sent with e-mail and birthday both empty.
			Alert(app, "btnExtraRegSend", "Compila tutti i campi.");
			PickYear(app, "extraregBirthday", 1980);
			app.Do("type extraregMail luca.verdi@example.com\ntap btnExtraRegSend");
			Idle(app, "checkboxPrivacy");
			app.Do("check checkboxPrivacy\ntap btnPrivacy");
			// The Facebook picture can't be fetched here: its alert, then Home.
			app.Until("Impossibile aggiornare l'immagine del profilo", 60);
			app.Run("alert positive");
			Assert.DoesNotContain(Closed, Idle(app, "text_user_name \"Luca Verdi\""));
			// Looking the account up by its Facebook id proves it was created with the e-mail
			// typed in ExtraRegActivity.
			var user = Api(app, HttpMethod.Post, "/auth/token", new { authProvider = "facebook", authId = "1001" })["data"];
			Assert.Equal("luca.verdi@example.com", (string)user["email"]);
			Assert.Equal(ApplicationManagerBase.UserId, (string)user["id"]);
			// After logout, a second Facebook login for the known account must reach Home with no
			// further input.
			app.Do("tap btn_settings\ntap btnLogout");
			Idle(app, "btn_login");
			app.Do("tap btn_login\ntap btnFacebook");
			Assert.DoesNotContain(Closed, Idle(app, "text_email \"luca.verdi@example.com\""));
			Assert.Equal("facebook", ApplicationManagerBase.AuthProvider);
		}

		[Fact]
		public void Facebook_ExtraDataAsksOnlyWhatIsMissingAndIsSkippedWhenAllIsKnown()
		{
			string data;
			using (var app = new AppSession())
			{
				// Kept so the second session starts on the same install.
				data = app.DataDirectory;
				Idle(app, "MainActivity");
				// Here the facebook command includes the e-mail, so the extra page only asks for
				// the birthday.
				app.Do("tap btnMenu\ntap btn_login\ntap btnRegistrati\nfacebook 1003 Paolo Gialli paolo@example.com");
				// Tapped twice before the profile comes: the first tracker is stopped, the second goes on.
				AndroidHost.Run(() => { Find("registerFacebook").PerformClick(); Find("registerFacebook").PerformClick(); });
				var extra = Idle(app, "ExtraRegActivity");
				Assert.Contains("extraregBirthday", extra);
				Assert.DoesNotContain("extraregMail", extra);
				PickYear(app, "extraregBirthday", 1980);
				app.Run("tap btnExtraRegSend");
				// The session ends on the privacy page, before the box is checked.
				Idle(app, "checkboxPrivacy");
			}
			// Started again after leaving at the privacy page: e-mail and birthday are kept.
			using (var app = new AppSession(new string[0], data))
			{
				// The new AppSession builds a fresh server, so the e-mail and birthday that let
				// this login skip ExtraRegActivity can only come from the reused data folder.
				Idle(app, "MainActivity");
				app.Do("tap btnMenu\ntap btn_login\nfacebook 1003 Paolo Gialli paolo@example.com\ntap btnFacebook");
				Idle(app, "checkboxPrivacy");
				Assert.DoesNotContain("ExtraRegActivity", app.Run("screen"));
			}
		}

		[Fact]
		public void PasswordReset_EmptyAndUnknownAlertsThenSuccessBackToLogin()
		{
			using var app = new AppSession();
			Seed(app, "mario.rossi@example.com");
			Idle(app, "MainActivity");
			app.Do("tap btnMenu\ntap btn_login\ntap lblRecuperaPassword");
			// Empty field, unknown address, then the seeded one; each answer is an alert closed by
			// Alert.
			Alert(app, "reset_button", "Compila i campi obbligatori.");
			app.Run("type resetmail_edit nessuno@example.com");
			Alert(app, "reset_button", "Nessun utente registrato");
			app.Run("type resetmail_edit mario.rossi@example.com");
			Alert(app, "reset_button", "Ti abbiamo inviato una e-mail");
			// The success alert leaves the login page showing.
			Assert.StartsWith("activity: LoginActivity", app.Screen());
		}

		[Fact]
		public void Settings_VersionLineLogOutAndButtonsDisabledWhenLoggedOut()
		{
			using var app = new AppSession();
			Seed(app, "mario.rossi@example.com");
			LogIn(app, "mario.rossi@example.com");
			var settings = app.Do("tap btn_settings\nscreen");
			Assert.Contains("lblVersion \"Versione: 1.0.0\"", settings);
			// The trailing newline proves btnLogout ends its line with no " disabled" mark while
			// logged in.
			Assert.Contains("btnLogout \"ESCI\"\n", settings);
			app.Run("tap btnLogout");
			var home = Idle(app, "btn_login");
			Assert.DoesNotContain(Closed, home);
			Assert.DoesNotContain("text_user_name", home);
			// Concatenation turns null into "", so this holds when each of the three is null or
			// empty.
			Assert.Equal("", ApplicationManagerBase.UserId + ApplicationManagerBase.EMail + ApplicationManagerBase.Token);
			settings = app.Do("tap btn_settings\nscreen");
			// Logged out, both buttons stay listed but disabled.
			Assert.Contains("btnEditProfile \"MODIFICA PROFILO\" disabled", settings);
			Assert.Contains("btnLogout \"ESCI\" disabled", settings);
		}

		[Fact]
		public void EditProfile_FilledInChecksCancelAndSaveWithTheEmailUnverified()
		{
			using var app = new AppSession();
			Seed(app, "mario.rossi@example.com");
			LogIn(app, "mario.rossi@example.com");
			// The form opens filled from the seeded account.
			var form = app.Do("tap btn_settings\ntap btnEditProfile\nscreen");
			Assert.Contains("nome \"Mario\"", form);
			Assert.Contains("nascita \"05/03/1990\"", form);
			// Sent with Run and not Do, so the line is not trimmed before the launcher gets it;
			// the next alert shows the name left empty.
			app.Run("type nome ");
			Alert(app, "btn_salva", "Compila tutti i campi.");
			app.Run("type nome Maria");
			PickYear(app, "nascita", DateTime.Today.Year - 10);
			Alert(app, "btn_salva", "Devi essere maggiorenne");
			PickYear(app, "nascita", 1985);
			app.Run("type email maria@");
			Alert(app, "btn_salva", "Indirizzo e-mail non valido.");
			app.Do("type email maria.bianchi@example.com\ntype password abc");
			Alert(app, "btn_salva", "almeno 6 caratteri");
			// Two valid but different passwords reach the match check.
			app.Do("type password segreta2\ntype password2 segreta3");
			Alert(app, "btn_salva", "Le password non coincidono.");
			// Cancel puts the stored values back, as the e-mail shows.
			app.Run("tap btn_annulla");
			Assert.Contains("email \"mario.rossi@example.com\"", app.Screen());
			// After cancelling, only surname, e-mail and both passwords are typed again before
			// saving.
			app.Do("type cognome Bianchi\ntype email maria.bianchi@example.com\ntype password segreta2\ntype password2 segreta2");
			Alert(app, "btn_salva", "Profilo salvato.");
			// Logging in with the new e-mail and new password proves both reached the server.
			var user = Token(app, "maria.bianchi@example.com", "segreta2");
			Assert.Equal("Bianchi", (string)user["cognome"]);
			// The changed e-mail is unverified both on the server and in the app.
			Assert.False((bool)user["emailVerificata"]);
			Assert.False(ApplicationManagerBase.EMailVerified);
		}

		[Fact]
		public void ProfilePicture_PickedCroppedUploadedShownInTheMenuThenDeletedThenTaken()
		{
			using var app = new AppSession();
			Seed(app, "mario.rossi@example.com");
			LogIn(app, "mario.rossi@example.com");
			var file = ApplicationManagerBase.GetImgProfileFullPath();
			// gallery and camera with no file leave neither source with a picture, so the
			// take-photo button is disabled.
			app.Do("tap btn_settings\ntap btnEditProfile\ngallery\ncamera\ntap btnTakePicture");
			Assert.Contains("dialogScatta_Button \"Scatta una foto\" disabled", app.Screen());
			app.Do("tap dialogCerca_Button");
			// Searching an empty gallery opens no crop dialog.
			Assert.DoesNotContain("CropImageDialog", app.Screen());
			app.Do($"gallery {Png()}\ntap btnTakePicture\ntap dialogCerca_Button\ntap btnCrop");
			Idle(app, "EditProfileActivity");
			using (var saved = BitmapFactory.DecodeFile(file))
				Assert.Equal((256, 256), (saved.Width, saved.Height));
			// The name the app keeps must end with the img value the server now holds.
			Assert.EndsWith((string)Token(app, "mario.rossi@example.com")["img"], ApplicationManagerBase.ImgProfileServerName);
			// Two ups lead from editing through settings back to Home.
			app.Do("up\nup");
			Idle(app, "MainActivity");
			// The header icon must be a rounded drawable built from the 256 px picture.
			var icon = OnUi(() => ((ImageView)Find("user_icon")).Drawable) as RoundedBitmapDrawable;
			Assert.Equal(256, icon.Bitmap.Width);
			// Deleting must remove both the local file and the server's img.
			app.Do("tap btnMenu\ntap btn_settings\ntap btnEditProfile\ntap btnTakePicture\ntap dialogElimina_Button");
			Idle(app, "EditProfileActivity");
			Assert.False(File.Exists(file));
			Assert.Equal("", (string)Token(app, "mario.rossi@example.com")["img"]);
			// Same flow through the camera: picture taken, cropped and stored.
			app.Do($"camera {Png()}\ntap btnTakePicture\ntap dialogScatta_Button\ntap btnCrop\ncamera");
			Idle(app, "EditProfileActivity");
			using (var taken = BitmapFactory.DecodeFile(file))
				Assert.Equal((256, 256), (taken.Width, taken.Height));
			Assert.EndsWith((string)Token(app, "mario.rossi@example.com")["img"], ApplicationManagerBase.ImgProfileServerName);
			// Re-created while cropping (a rotation), the dialog shows the picked picture again.
			app.Do($"gallery {Png()}\ntap btnTakePicture\ntap dialogCerca_Button\nrecreate");
			Assert.Contains("CropView cropView image", app.Screen());
		}

		[Fact]
		public void TokenRenewal_ExpiredTokenIsRenewedAndTheCallSentAgain()
		{
			// The server is started with --token-lifetime 1.
			using var app = new AppSession("--token-lifetime", "1");
			Seed(app, "mario.rossi@example.com");
			LogIn(app, "mario.rossi@example.com");
			var token = ApplicationManagerBase.Token;
			// The wait outlasts that lifetime, so the login token is stale when the save is sent.
			Thread.Sleep(1500);
			app.Do("tap btn_settings\ntap btnEditProfile\ntype nome Maria");
			Alert(app, "btn_salva", "Profilo salvato.");
			// A new token must have replaced the stale one.
			Assert.NotEqual(token, ApplicationManagerBase.Token);
			// And the resent call must have saved the change.
			Assert.Equal("Maria", (string)Token(app, "mario.rossi@example.com")["nome"]);
		}

		[Fact]
		public void TokenRenewal_RefusedOnTheNextStartLogsOut()
		{
			string data;
			using (var app = new AppSession())
			{
				// Kept for the second start.
				data = app.DataDirectory;
				Seed(app, "mario.rossi@example.com");
				LogIn(app, "mario.rossi@example.com");
			}
			// A server that no longer knows the account: the profile call gets 401 and the renewal is refused.
			using (var app = new AppSession(new string[0], data))
			{
				// Start-up must end on a logged-out Home.
				Assert.DoesNotContain("text_user_name", Idle(app, "btn_login"));
				Assert.False(ApplicationManagerBase.IsLogged);
			}
		}
	}
}
