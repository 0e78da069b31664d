using Xunit;

namespace EvtaNix.Tests
{
	public class StartTests
	{
		[Fact]
		public void SplashThenHomeWithTheMenuButtonAndPlay()
		{
			using var app = new AppSession();
			var screen = app.Until("MainActivity");
			Assert.Contains("btnGioca", screen);
			Assert.Contains("btn_login", screen);
		}
	}
}
