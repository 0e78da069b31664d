/*
 * Plays receipts through the app against the contest server: each test registers a fresh account
 * with Register, goes through the receipt pages with ToSummary or by hand, and checks the result
 * on screen and, through Receipts, on the server. The scratch game is driven either by launcher
 * drags or by touch events sent straight to the active card with Stroke, whose effect is then read
 * back from the card's bitmap with Alpha. The server's --seed option fixes the draws, so each
 * test's expected wins and losses go with the seed it passes.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EvtaNix.Zensarel.Concorso.Droid;
using Xunit;

namespace EvtaNix.Tests
{
	/// <summary>Playing a receipt (points question, code, date, plays, prize code, summary) and the scratch game.</summary>
	public class PlayTests
	{
		/// <summary>
		/// Code has 14 characters, typed 4, 4, 3 and 3 into eCod1-eCod4: ABCD, 1234, XYZ, 987.
		/// </summary>
		const string Mail = "gioco@example.com", Code = "ABCD1234XYZ987";

		/// <summary>Play when logged out opens the login; registering from there ends on the confirm e-mail page; back to Home.</summary>
		static void Register(AppSession app)
		{
			app.Idle("MainActivity");
			Assert.Contains("activity: LoginActivity", app.Run("tap btnGioca"));
			// spYear 80 is 1980, counting from 1900.
			app.Do("tap btnRegistrati\ntype registerNome Anna\ntype registerCognome Rossi\ntype registerMail " + Mail + "\ntype registerPassword segreto1\ntouch registerDataNascita\nselect spYear 80\ntap btnOK\ntap btnRegisterSend");
			app.Idle("checkboxPrivacy");
			app.Do("check checkboxPrivacy\ntap btnPrivacy");
			// A new account ends on the confirm e-mail page; back returns Home.
			app.Idle("ConfermaEmailActivity");
			app.Run("back");
			app.Idle("MainActivity");
		}

		/// <summary>From Home through the points question, the code, the date 05.03.2020, the plays and the prize code to the summary.</summary>
		static string ToSummary(AppSession app, int plays)
		{
			app.Run("tap btnGioca");
			app.Idle("btnSi");
			// Substring(0, 4), (4, 4), (8, 3) and (11) split Code into its four boxes.
			app.Do("tap btnSi\ntype eCod1 " + Code.Substring(0, 4) + "\ntype eCod2 " + Code.Substring(4, 4) + "\ntype eCod3 " + Code.Substring(8, 3) + "\ntype eCod4 " + Code.Substring(11) + "\ntap btnAvanti");
			// Day and month are indexed from zero and the year from 1900: day 4, month 2 and year
			// 120 give 05.03.2020.
			app.Do("touch dataEdit\nselect spDay 4\nselect spMonth 2\nselect spYear 120\ntap btnOK\ntap controllo_data_next_button");
			app.Idle("eGiocate");
			// PRZ12 has five characters, within the 4 or 5 the app accepts.
			app.Do("type eGiocate " + plays + "\ntap btnAvanti\ntype eCod1 PRZ12\ntap btnAvanti");
			// Returns the summary once btnConferma shows and no progress dialog is open.
			return app.Idle("btnConferma");
		}

		static JsonElement Receipts(AppSession app)
		{
			using var http = new HttpClient { BaseAddress = new Uri(app.Host + "/api/") };
			var login = http.PostAsJsonAsync("auth/token", new { email = Mail, password = "segreto1", authProvider = "local" }).Result.Content.ReadAsStringAsync().Result;
			http.DefaultRequestHeaders.Add("Authorization", "Bearer " + JsonDocument.Parse(login).RootElement.GetProperty("data").GetProperty("accessToken").GetString());
			// The receipts sit under data.data; tests read [0] after sending a single receipt.
			return JsonDocument.Parse(http.GetStringAsync("scontrini").Result).RootElement.GetProperty("data").GetProperty("data");
		}

		static bool Focused(int id)
		{
			bool focused = false;
			// Focus is read on the UI thread, by resource id.
			AndroidHost.Run(() => focused = AndroidHost.CurrentActivity.FindViewById<View>(id).IsFocused);
			return focused;
		}

		[Fact]
		public void PlayAsksForThePointsThenTakesTheReceiptAndConfirmOpensTheGame()
		{
			using var app = new AppSession();
			Register(app);
			// The stored profile says unverified: Play refreshes it and the server says verified.
			app.Run("tap btnGioca");
			app.Idle("ConfermaPuntiActivity");
			// No opens the page about points; Ho capito returns Home, and the next Play asks the
			// question again.
			Assert.Contains("activity: ScaricaPuntiActivity", app.Run("tap btnNo"));
			app.Run("tap btnHoCapito");
			app.Idle("MainActivity");
			var summary = ToSummary(app, 3);
			// The summary shows the code as *ABCD 1234/XYZ/987 and the date as dd.MM.yy.
			Assert.Contains("lblCod \"*ABCD 1234/XYZ/987\"", summary);
			Assert.Contains("lblData \"05.03.20\"", summary);
			Assert.Contains("lblGiocate \"3\"", summary);
			// Modifica goes back through every page, each keeping what was entered.
			app.Run("tap btnModifica");
			var code = app.Screen();
			Assert.Contains("activity: ScontrinoActivity", code);
			Assert.Contains("eCod2 \"1234\"", code);
			app.Run("tap btnAvanti");
			Assert.Contains("dataEdit \"05.03.20\"", app.Screen());
			app.Run("tap controllo_data_next_button");
			Assert.Contains("eGiocate \"3\"", app.Idle("GiocateActivity"));
			app.Run("tap btnAvanti");
			Assert.Contains("eCod1 \"PRZ12\"", app.Screen());
			app.Run("tap btnAvanti");
			app.Idle("btnConferma");
			app.Run("tap btnConferma");
			// One row per play.
			Assert.Contains("rows=3", app.Idle("Gioca! 1 di 3"));
			var receipt = Receipts(app)[0];
			Assert.Equal(Code, receipt.GetProperty("codControllo").GetString());
			// The server stores the date as 2020-03-05.
			Assert.Equal("2020-03-05", receipt.GetProperty("data").GetString());
			Assert.Equal(3, receipt.GetProperty("giocate").GetInt32());
		}

		[Fact]
		public void PlayWithAnEMailStillUnverifiedOnTheServerOpensTheConfirmEMailPage()
		{
			using var app = new AppSession();
			Register(app);
			// My plays gives the app a token, so it still reaches the server after the e-mail changes there.
			app.Do("tap btnMenu\ntap btn_giocate");
			app.Idle("ListaScontriniActivity");
			app.Run("back");
			app.Idle("MainActivity");
			// The e-mail is changed straight on the server, so the profile the app stored is out
			// of date.
			using (var http = new HttpClient { BaseAddress = new Uri(app.Host + "/api/") })
			{
				var login = http.PostAsJsonAsync("auth/token", new { email = Mail, password = "segreto1", authProvider = "local" }).Result.Content.ReadAsStringAsync().Result;
				http.DefaultRequestHeaders.Add("Authorization", "Bearer " + JsonDocument.Parse(login).RootElement.GetProperty("data").GetProperty("accessToken").GetString());
				http.PutAsJsonAsync("utenti", new { email = "nuova@example.com", nome = "Anna", cognome = "Rossi", dataNascita = "1980-12-14" }).Result.EnsureSuccessStatusCode();
			}
			app.Run("tap btnGioca");
			// Play checks the server and finds the new address unverified.
			Assert.Contains("lblDesc", app.Idle("ConfermaEmailActivity"));
		}

		[Fact]
		public void TheCodeBoxesAlertWhenEmptyOrShortAndMoveTheFocusOnAsTheyFill()
		{
			using var app = new AppSession();
			Register(app);
			app.Run("tap btnGioca");
			app.Idle("btnSi");
			app.Run("tap btnSi");
			// All boxes empty: the alert comes at once and the page stays.
			Assert.Contains("\"Codice non valido.\"", app.Run("tap btnAvanti"));
			app.Run("alert positive");
			// A full first box moves the focus on.
			app.Run("type eCod1 ABCD");
			Assert.True(Focused(Resource.Id.eCod2));
			// Two characters are not enough to move it.
			app.Run("type eCod2 12");
			Assert.True(Focused(Resource.Id.eCod2));
			app.Run("type eCod3 XYZ");
			Assert.True(Focused(Resource.Id.eCod4));
			// eCod4 is still empty.
			Assert.Contains("\"Codice non valido.\"", app.Run("tap btnAvanti"));
			app.Do("alert positive\ntype eCod4 987");
			// Every box is filled but eCod2 is short: the length alert names the sizes and puts
			// the focus back on it.
			Assert.Contains("\"Il codice scontrino è composto da 4, 4, 3 e 3 caratteri.\"", app.Run("tap btnAvanti"));
			Assert.True(Focused(Resource.Id.eCod2));
			app.Do("alert positive\ntype eCod2 1234");
			Assert.Contains("activity: DataScontrinoActivity", app.Run("tap btnAvanti"));
		}

		[Fact]
		public void TheDatePlaysAndPrizeCodeAreCheckedByTheAppAndTheServer()
		{
			using var app = new AppSession();
			Register(app);
			app.Run("tap btnGioca");
			app.Idle("btnSi");
			app.Do("tap btnSi\ntype eCod1 ABCD\ntype eCod2 1234\ntype eCod3 XYZ\ntype eCod4 987\ntap btnAvanti");
			// No date picked yet.
			Assert.Contains("\"Compilare tutti i campi\"", app.Run("tap controllo_data_next_button"));
			// Year 199 is 2099, a future date; this answer is waited for with Idle.
			app.Do("alert positive\ntouch dataEdit\nselect spYear 199\ntap btnOK\ntap controllo_data_next_button");
			Assert.Contains("\"Data dello scontrino non valida\"", app.Idle("AlertDialog"));
			app.Do("alert positive\ntouch dataEdit\nselect spYear 120\ntap btnOK\ntap controllo_data_next_button");
			app.Idle("GiocateActivity");
			// Plays field empty.
			Assert.Contains("\"Codice non valido.\"", app.Run("tap btnAvanti"));
			app.Do("alert positive\ntype eGiocate due");
			// Non-numeric text gets the same alert.
			Assert.Contains("\"Codice non valido.\"", app.Run("tap btnAvanti"));
			app.Do("alert positive\ntype eGiocate 0");
			Assert.Contains("\"Inserisci un numero di giocate maggiore di zero.\"", app.Run("tap btnAvanti"));
			app.Do("alert positive\ntype eGiocate 2");
			Assert.Contains("activity: CodiciActivity", app.Run("tap btnAvanti"));
			// Three characters, under the four the app needs.
			app.Run("type eCod1 PRZ");
			Assert.Contains("\"Il codice premio deve avere 4 o 5 caratteri.\"", app.Run("tap btnAvanti"));
			// PR-12 passes the length check and is refused after a wait.
			app.Do("alert positive\ntype eCod1 PR-12\ntap btnAvanti");
			Assert.Contains("\"Codice premio non valido\"", app.Idle("AlertDialog"));
			app.Do("alert positive\ntype eCod1 PRZ12\ntap btnAvanti");
			Assert.Contains("lblGiocate \"2\"", app.Idle("ConfermaActivity"));
		}

		[Fact]
		public void AReceiptSentTwiceShowsTheServerMessageWithoutRetrying()
		{
			using var app = new AppSession();
			Register(app);
			ToSummary(app, 1);
			app.Run("tap btnConferma");
			app.Idle("Gioca! 1 di 1");
			app.Run("back");
			app.Idle("MainActivity");
			// The same receipt, code and date again after the first game.
			ToSummary(app, 1);
			app.Run("tap btnConferma");
			var screen = app.Idle("AlertDialog");
			Assert.Contains("\"Questo scontrino è già stato registrato\"", screen);
			// The app stays on the confirm page.
			Assert.Contains("activity: ConfermaActivity", screen);
			// Exactly one 409 in the log: the refused receipt is not sent again.
			Assert.Single(Regex.Matches(app.Log.ToString(), @"\(409\)"));
		}

		[Fact]
		public void EachPlayIsACardALossMovesOnAWinShowsItsDialogAndTheEndPageListsThePrizes()
		{
			using var app = new AppSession(new[] { "--seed", "2" });
			Register(app);
			ToSummary(app, 3);
			app.Run("tap btnConferma");
			var game = app.Idle("Gioca! 1 di 3");
			Assert.Contains("rows=3", game);
			// Seed 2 draws a loss, then 50 € and 20 € wins; the active card is the last row.
			Assert.True(game.IndexOf("btnGrattaSubito") > game.IndexOf("row 2"));
			app.Run("tap btnGrattaSubito");
			Assert.Contains("NON HAI VINTO", app.Idle("Gioca! 2 di 3"));
			// The result is centred on its card's scratch area (bitmap y 68-147, 1080/337 px a pixel): 344 px down.
			float centre = 0;
			AndroidHost.Run(() =>
			{
				var row = AndroidHost.CurrentActivity.FindViewById<ViewGroup>(Resource.Id.listView).GetChildAt(2);
				var label = row.FindViewById<TextView>(Resource.Id.lblEsito);
				// Label centre minus card top, both within the same row.
				centre = label.GetY() + label.MeasuredHeight / 2f - row.FindViewById<View>(Resource.Id.imgGrattaVinci).GetY();
			});
			// The area's middle is bitmap y 107.5, times 1080/337 is about 344.5; the range allows
			// 4 px either way.
			Assert.InRange(centre, 340, 348);
			// A short scratch leaves most of the area covered: the 5 s timer reveals it after the lift.
			app.Do("drag imgGrattaVinci#1 500 346 540 346\nwait 2500");
			// 2.5 s after the lift no result page has opened.
			Assert.DoesNotContain("EsitoActivity", app.Screen());
			// Idle waits out the rest of the 5 s.
			var win = app.Idle("lblNomePremio");
			Assert.Contains("lblNomePremio \" UNA CARTA REGALO DA \"", win);
			Assert.Contains("lblValorePremio \" 50 € \"", win);
			// FINE starts disabled and is tapped only after the 5 s wait below.
			Assert.Contains("btnFine \"FINE\" disabled", win);
			Assert.Contains("sound: Audio/Rhythm_in_Alabama.mp3", app.Log.ToString());
			app.Do("wait 5000\ntap btnFine");
			app.Idle("Gioca! 3 di 3");
			app.Run("tap btnGrattaSubito");
			Assert.Contains("\" 20 € \"", app.Idle("lblNomePremio"));
			app.Do("wait 5000\ntap btnFine");
			var end = app.Idle("FineGiocateVincitaActivity");
			// The end page lists both prizes.
			Assert.Contains("lblNomePremio \"BUONO SPESA\"", end);
			Assert.Contains("lblValorePremio \"20 €\"", end);
			Assert.Contains("lblNomePremio \"CARTA REGALO\"", end);
			Assert.Contains("lblValorePremio \"50 €\"", end);
			var receipt = Receipts(app)[0];
			// The server records three plays done and a win.
			Assert.Equal(3, receipt.GetProperty("giocateEffettuate").GetInt32());
			Assert.True(receipt.GetProperty("vincite").GetBoolean());
			app.Run("tap btnFine");
			app.Idle("MainActivity");
		}

		/// <summary>One stroke across the active card (1080 px wide; its 337 x 215 bitmap has the scratch area at x 50-286, y 68-147) without a lift.</summary>
		static void Stroke(float y)
		{
			AndroidHost.Run(() =>
			{
				var card = ((GamingActivity)AndroidHost.CurrentActivity).gaming.curImage;
				long t = SystemClock.UptimeMillis();
				// Down at x 100, then ten Moves from 190 to 1000 in steps of 90, across the
				// scratch area (bitmap x 50-286, about 160-917 on screen); no Up is sent, so no
				// lift timer starts.
				card.DispatchTouchEvent(MotionEvent.Obtain(t, t, MotionEventActions.Down, 100, y, 0));
				for (int x = 190; x <= 1000; x += 90)
					card.DispatchTouchEvent(MotionEvent.Obtain(t, t, MotionEventActions.Move, x, y, 0));
			});
		}

		static int Alpha(int x, int y)
		{
			byte[] px = null;
			int w = 0;
			AndroidHost.Run(() =>
			{
				var bitmap = ((BitmapDrawable)((GamingActivity)AndroidHost.CurrentActivity).gaming.curImage.Drawable).Bitmap;
				var buffer = Java.Nio.ByteBuffer.Allocate(bitmap.ByteCount);
				bitmap.CopyPixelsToBuffer(buffer);
				// CopyPixelsToBuffer moves the buffer's position, so Rewind is needed for Get to
				// read from the start.
				buffer.Rewind();
				buffer.Get(px = new byte[bitmap.ByteCount]);
				w = bitmap.Width;
			});
			// Four bytes per pixel in row order, with alpha as the fourth; 0 means cleared and 255
			// still covered.
			return px[(y * w + x) * 4 + 3];
		}

		[Fact]
		public void ScratchingClearsTheCoatingAndTheResultShowsAtTenPercentLeftOrByTheTimerAfterALift()
		{
			using var app = new AppSession(new[] { "--seed", "6" });
			Register(app);
			ToSummary(app, 2);
			app.Run("tap btnConferma");
			app.Idle("Gioca! 1 di 2");
			// One stroke leaves a quarter of the area covered: after the lift the 1 s timer reveals the loss.
			app.Run("drag imgGrattaVinci#1 100 346 1000 346");
			app.Idle("Gioca! 2 di 2");
			// Screen y 260 is bitmap row 260 x 337 / 1080 ≈ 81.1, so row 81 is cleared while row
			// 140, about screen y 449, stays untouched.
			Stroke(260);
			Assert.Equal(0, Alpha(168, 81));
			Assert.Equal(255, Alpha(168, 140));
			// One band still leaves more than 10% covered, so the card stays.
			Assert.Contains("Gioca! 2 di 2", app.Screen());
			// Nothing is lifted, so no timer runs: only the 10% rule can reveal the second loss.
			Stroke(410);
			// Screen y 410 is about bitmap row 128; after this second band the cover left is under
			// 10%.
			Assert.Contains("Non hai vinto", app.Idle("FineGiocateActivity"), StringComparison.OrdinalIgnoreCase);
			app.Run("tap btnFine");
			app.Idle("MainActivity");
		}
	}
}
