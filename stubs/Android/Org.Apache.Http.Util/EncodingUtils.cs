// Stand-in for Org.Apache.Http.Util.EncodingUtils (Mono.Android): ASCII bytes and strings.
using System.Text;

namespace Org.Apache.Http.Util
{
	public sealed class EncodingUtils : Java.Lang.Object
	{
		public static byte[] GetAsciiBytes(string data) => Encoding.ASCII.GetBytes(data);

		public static string GetAsciiString(byte[] data) => Encoding.ASCII.GetString(data);
	}
}
