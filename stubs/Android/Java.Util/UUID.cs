// Stand-in for Java.Util.UUID (Mono.Android): a random UUID, printed as 36 lowercase characters.
using System;

namespace Java.Util
{
	public sealed class UUID : Java.Lang.Object
	{
		readonly Guid value;

		UUID(Guid value)
		{
			this.value = value;
		}

		public static UUID RandomUUID() => new UUID(Guid.NewGuid());

		public override string ToString() => value.ToString("D");
	}
}
