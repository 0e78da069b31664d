// Stand-in for Android.Runtime.Extensions (Mono.Android): JavaCast is a plain cast here.
namespace Android.Runtime
{
	public static class Extensions
	{
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => (TResult)(object)instance;
	}
}
