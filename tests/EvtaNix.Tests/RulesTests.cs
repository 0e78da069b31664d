/*
 * Tests of the rules beneath the screens: date formatting and parsing, field checks, the scratch
 * card, the encrypted password and the version comparison. The scratch tests chain
 * FindRectsOnImage, PanGesture and GetCoveredPercentFromHotSpot over raw RGBA bytes, 4 per pixel,
 * taken from the card drawable. The secret and version tests start an AppSession first.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Runtime;
using EvtaNix.Libs.Shared;
using EvtaNix.Utils;
using EvtaNix.Zensarel.Concorso.Droid;
using Xunit;

namespace EvtaNix.Tests
{
	/// <summary>The rules the screens rest on: dates, field checks, the scratch card, the stored secrets, the version check.</summary>
	public class RulesTests
	{
		[Fact]
		public void DatesAreWrittenInTheFormsTheScreensAndTheServerReadBack()
		{
			var day = new DateTime(2017, 2, 22);
			// With '.' and both flags false the year has two digits; the defaults give dd/MM/yyyy.
			Assert.Equal("22.02.17", ValidateUtils.DateToString(day, '.', false, false));
			Assert.Equal("22/02/2017", ValidateUtils.DateToString(day));
			Assert.Equal(day, ValidateUtils.TDateTimeFromString(ValidateUtils.DateToString(day), "dd/MM/yyyy").dateTime);
			// Day and month are padded to two digits: "5", "3" becomes 05/03.
			Assert.Equal("05/03/1990", ValidateUtils.CreateDateString("5", "3", "1990"));
			Assert.Equal("2017-02-22", ValidateUtils.CreateDateStringForServer(day));
			// The server form yyyy-MM-dd is produced from both dd/MM/yyyy and an input already in
			// that form.
			Assert.Equal("1990-03-05", ValidateUtils.CreateDateStringForServer("05/03/1990"));
			Assert.Equal("1990-03-05", ValidateUtils.CreateDateStringForServer("1990-03-05"));
			Assert.Equal(new DateTime(2017, 2, 22, 18, 5, 0), ValidateUtils.TDateTimeFromString("2017-02-22 18:05:00", new[] { "yyyy-MM-dd HH:mm:ss" }).dateTime);
			// An impossible date and an empty string both parse to null rather than throwing.
			Assert.Null(ValidateUtils.TDateTimeFromString("31/02/2017", "dd/MM/yyyy"));
			Assert.Null(ValidateUtils.TDateTimeFromString("", "dd/MM/yyyy"));
			var eighteen = DateTime.Today.AddYears(-18);
			// Someone turning 18 today counts as adult; one day younger does not.
			Assert.True(ValidateUtils.AdultWithBirthDay(eighteen));
			Assert.False(ValidateUtils.AdultWithBirthDay(eighteen.AddDays(1)));
			// The century rule: 2000 is a leap year, 1900 is not.
			Assert.True(ValidateUtils.isLeapYear(2016) && ValidateUtils.isLeapYear(2000));
			Assert.False(ValidateUtils.isLeapYear(2017) || ValidateUtils.isLeapYear(1900));
		}

		[Fact]
		public void FieldChecks()
		{
			Assert.True(ValidateUtils.isValidLogin("mario@posta.it", "pw"));
			// A blank e-mail fails, as does an empty password.
			Assert.False(ValidateUtils.isValidLogin(" ", "pw"));
			Assert.False(ValidateUtils.isValidLogin("mario@posta.it", ""));
			Assert.True(DroidUtils.EmailWithAddress("mario.rossi@posta.it", true));
			// An address needs a dotted domain, and the whole string must be the address.
			Assert.False(DroidUtils.EmailWithAddress("mario.rossi@posta", true));
			Assert.False(DroidUtils.EmailWithAddress("scrivi a mario@posta.it", true));
			Assert.False(DroidUtils.EmailWithAddress("", true));
			Assert.True(ValidateUtils.isValidInteger("12"));
			// Only whole numbers pass; "1,5" and words fail.
			Assert.False(ValidateUtils.isValidInteger("1,5"));
			Assert.False(ValidateUtils.isValidInteger("dodici"));
		}

		static Bitmap Drawable(int id)
		{
			// Points the host at the app assembly so that the resource id can be decoded. Argb8888
			// gives the 4 bytes per pixel that the tests assume.
			HostEnvironment.AppAssembly = typeof(ConcorsoApp).Assembly;
			return BitmapFactory.DecodeResource(null, id, new BitmapFactory.Options { InPreferredConfig = Bitmap.Config.Argb8888 });
		}

		[Fact]
		public void TheGreenScratchAreaIsFoundOnTheCardLargestFirst()
		{
			var card = Drawable(Resource.Drawable.grattavincismd);
			var px = DroidUtils.GetBytesFromBitmap(card);
			int w = card.Width, h = card.Height;
			// Pure green (0,255,0) on the card forms one area, 237 by 80 at (50, 68).
			var rect = Assert.Single(GraphicsUtils.FindRectsOnImage(px, w, h, 4, 0, 255, 0, true));
			Assert.Equal((50d, 68d, 237d, 80d), (rect.X, rect.Y, rect.Width, rect.Height));
			// A 10x10 green speck before it: found by colour after the area, too small for the 300-pixel form.
			for (int y = 5; y < 15; y++)
				for (int x = 5; x < 15; x++)
					Array.Copy(new byte[] { 0, 255, 0, 255 }, 0, px, (y * w + x) * 4, 4);
			var byColour = GraphicsUtils.FindRectsOnImage(px, w, h, 4, 0, 255, 0, true);
			Assert.Equal(new[] { 237d, 10d }, Array.ConvertAll(byColour, r => r.Width));
			// The speck is 10x10 = 100 pixels, below the 300 threshold.
			Assert.Equal(237d, Assert.Single(GraphicsUtils.FindRectsOnImage(px, w, h, 4, 300, true)).Width);
		}

		[Fact]
		public void ScratchingClearsTheStrokeAndCountsTheHotSpotPixelsLeft()
		{
			var card = Drawable(Resource.Drawable.grattavincismd);
			int w = card.Width, h = card.Height;
			var layer = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
			var canvas = new Canvas(layer);
			// The layer is the card with the mask drawn over it; alpha reads each pixel's fourth
			// byte.
			canvas.DrawBitmap(card, new Matrix(), null);
			canvas.DrawBitmap(Drawable(Resource.Drawable.grattavincismask), 0, 0, null);
			var px = DroidUtils.GetBytesFromBitmap(layer);
			var hotSpot = new HotSpot { rect = GraphicsUtils.FindRectsOnImage(DroidUtils.GetBytesFromBitmap(card), w, h, 4, 0, 255, 0, true)[0] };
			var spots = new List<IHotSpot> { hotSpot };
			var r = hotSpot.rect;
			Func<double, double, byte> alpha = (x, y) => px[((int)y * w + (int)x) * 4 + 3];
			var white = new RGBColor(255, 255, 255, 255);
			// An unscratched area is fully covered.
			Assert.Equal(100f, GamingManager.GetCoveredPercentFromHotSpot(hotSpot));

			px = GraphicsUtils.PanGesture(new TPoint(r.X, r.MidY), new TPoint(r.X + r.Width, r.MidY), 10, px, w, h, spots, white);
			Assert.Equal(0, alpha(r.MidX, r.MidY));
			Assert.Equal(255, alpha(r.MidX, r.Y));
			// A stroke 10 px thick across the 80 px high area clears about 10/80 = 12.5%, leaving
			// about 87.5% covered.
			Assert.InRange(GamingManager.GetCoveredPercentFromHotSpot(hotSpot), 86f, 90f);

			// "Gratta subito": one stroke as thick as the area clears all of it, and not the rows beside it.
			px = GraphicsUtils.PanGesture(new TPoint(r.X, r.MidY), new TPoint(r.X + r.Width, r.MidY), r.Height, px, w, h, spots, white);
			Assert.Equal(0f, GamingManager.GetCoveredPercentFromHotSpot(hotSpot));
			for (double y = r.Y; y < r.Y + r.Height; y++)
				for (double x = r.X; x < r.X + r.Width; x++)
					Assert.Equal(0, alpha(x, y));
			// The rows just above and below the area keep full alpha.
			Assert.Equal(255, alpha(r.MidX, r.Y - 1));
			Assert.Equal(255, alpha(r.MidX, r.Y + r.Height));
			// Without pixels, PanGesture returns null.
			Assert.Null(GraphicsUtils.PanGesture(new TPoint(0, 0), new TPoint(5, 5), 10, null, w, h, spots, white));
		}

		sealed class AppKey : ApplicationManagerBase
		{
			/// <summary>
			/// Exposes CryptoPassword, the key the password is stored with, to the test.
			/// </summary>
			public const string Value = CryptoPassword;
		}

		[Fact]
		public void SecretsAreStoredEncryptedWithTheAppsPassword()
		{
			using var app = new AppSession();
			// Setting the password stores an encrypted form under "psw"; reading it decrypts it
			// again.
			ApplicationManagerBase.Password = "pàss wörd 123";
			var stored = ConcorsoApp.preferences.GetString("psw", null);
			Assert.DoesNotContain("123", stored);
			Assert.Equal("pàss wörd 123", ApplicationManagerBase.Password);
			Assert.Equal("pàss wörd 123", Crypto.Decrypt(stored, AppKey.Value));
			// Another key does not give the plain text back, and input that is not a cipher gives
			// "".
			Assert.NotEqual("pàss wörd 123", Crypto.Decrypt(stored, "another password"));
			Assert.Equal("", Crypto.Decrypt("not a cipher", AppKey.Value));
		}

		[Fact]
		public void OnlyANewerServerVersionAsksForAnUpdate()
		{
			using var app = new AppSession();
			// An equal or older server version counts as up to date and a newer one does not, so
			// the app's version is at least 1.0.0 and below 2.0.0.
			Assert.True(ApplicationManagerBase.IsUpToDate("1.0.0"));
			Assert.False(ApplicationManagerBase.IsUpToDate("2.0.0"));
			Assert.True(ApplicationManagerBase.IsUpToDate("0.9.9"));
			// Versions that are not in the x.y.z form never ask for an update.
			Assert.True(ApplicationManagerBase.IsUpToDate("2"));
			Assert.True(ApplicationManagerBase.IsUpToDate("2.x.0"));
		}
	}
}
