// Stand-in for Calligraphy (UK.CO.Chrisjenx.Calligraphy, custom fonts): takes its configuration and passes the context through; no font is drawn.
using Android.Content;

namespace UK.CO.Chrisjenx.Calligraphy
{
	public class CalligraphyConfig
	{
		public static void InitDefault(CalligraphyConfig calligraphyConfig)
		{
		}

		public class Builder
		{
			public Builder SetDefaultFontPath(string defaultFontAssetPath) => this;

			public Builder SetFontAttrId(int fontAssetAttrId) => this;

			public CalligraphyConfig Build() => new CalligraphyConfig();
		}
	}

	public static class CalligraphyContextWrapper
	{
		public static ContextWrapper Wrap(Context @base) => @base as ContextWrapper ?? new ContextWrapper(@base);
	}
}

namespace CalligraphyBindings
{
	internal class Placeholder
	{
	}
}
