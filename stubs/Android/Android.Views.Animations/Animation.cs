// Stand-in for Android.Views.Animations (Mono.Android): the animation types the app declares; nothing runs them.
namespace Android.Views.Animations
{
	public abstract class Animation : Java.Lang.Object
	{
	}

	public class RotateAnimation : Animation
	{
		public RotateAnimation(float fromDegrees, float toDegrees) { }
	}

	public class TranslateAnimation : Animation
	{
		public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
	}
}
