// Stand-in for Java.Util.Regex.Pattern and Matcher (Mono.Android): on .NET's Regex; Matches() needs the whole input to match.
namespace Java.Util.Regex
{
	public sealed class Pattern : Java.Lang.Object
	{
		readonly string regex;

		Pattern(string regex)
		{
			this.regex = regex;
		}

		public static Pattern Compile(string regex) => new Pattern(regex);

		public Matcher Matcher(string input) => new Matcher(regex, input);
	}

	public sealed class Matcher : Java.Lang.Object
	{
		readonly string regex, input;

		internal Matcher(string regex, string input)
		{
			this.regex = regex;
			this.input = input;
		}

		public bool Matches() => System.Text.RegularExpressions.Regex.IsMatch(input, "\\A(?:" + regex + ")\\z");
	}
}
