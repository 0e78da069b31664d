// Stand-in for Android.Text.Method (Mono.Android): imported by the app, no member used.
namespace Android.Text.Method
{
	public interface ITransformationMethod
	{
	}
}
