// Stand-in for Org.Json.JSONObject (Mono.Android): name/value pairs on System.Text.Json; GetString throws JSONException for a missing name.
using System.Text.Json.Nodes;

namespace Org.Json
{
	public class JSONObject : Java.Lang.Object
	{
		readonly JsonObject values;

		public JSONObject()
		{
			values = new JsonObject();
		}

		public JSONObject Put(string name, string value)
		{
			values[name] = value;
			return this;
		}

		public string GetString(string name)
		{
			var v = values[name] ?? throw new JSONException("No value for " + name);
			return v is JsonValue jv && jv.TryGetValue(out string s) ? s : v.ToJsonString();
		}
	}

	public class JSONException : Java.Lang.Exception
	{
		public JSONException(string message) : base(message) { }
	}
}
