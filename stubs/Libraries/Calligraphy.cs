// Stand-in for Calligraphy (UK.CO.Chrisjenx.Calligraphy, custom fonts): keeps its configuration and passes the context through; no font is drawn.
using Android.Content;

namespace UK.CO.Chrisjenx.Calligraphy
{
	public class CalligraphyConfig
	{
		static CalligraphyConfig current;
		readonly string fontPath;
		readonly int fontAttrId;

		CalligraphyConfig(string fontPath, int fontAttrId)
		{
			this.fontPath = fontPath;
			this.fontAttrId = fontAttrId;
		}

		public static void InitDefault(CalligraphyConfig calligraphyConfig)
		{
			current = calligraphyConfig;
		}

		public class Builder
		{
			string fontPath;
			int fontAttrId;

			public Builder SetDefaultFontPath(string defaultFontAssetPath)
			{
				fontPath = defaultFontAssetPath;
				return this;
			}

			public Builder SetFontAttrId(int fontAssetAttrId)
			{
				fontAttrId = fontAssetAttrId;
				return this;
			}

			public CalligraphyConfig Build() => new CalligraphyConfig(fontPath, fontAttrId);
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
