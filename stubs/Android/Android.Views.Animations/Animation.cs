// Stand-in for Android.Views.Animations (Mono.Android): the animation types the app declares; nothing runs them.
namespace Android.Views.Animations
{
	public abstract class Animation : Java.Lang.Object
	{
	}

	public class RotateAnimation : Animation
	{
	}

	public class TranslateAnimation : Animation
	{
	}
}
