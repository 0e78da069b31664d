// Stand-in for Android.Views MotionEvent, ViewPropertyAnimator, Window, Display and IMenuItem (Mono.Android): touches as values, animations that end at once, a window that records nothing.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Views
{
	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4 }

	[Flags]
	public enum MetaKeyStates { None = 0 }

	[Flags]
	public enum SoftInput
	{
		StateAlwaysHidden = 3, StateVisible = 4,
		AdjustResize = 16, AdjustPan = 32
	}

	public sealed class MotionEvent : Java.Lang.Object
	{
		float x, y;

		MotionEvent() { }

		/// <summary>
		/// The times and meta state are dropped here; Android's event keeps them.
		/// </summary>
		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState) =>
			new MotionEvent { Action = action, x = x, y = y };

		public MotionEventActions Action { get; private set; }

		public float GetX() => x;
		public float GetY() => y;
	}

	/// <summary>Applies each end value at once; the end action runs on the looper unless Cancel came first.</summary>
	public class ViewPropertyAnimator : Java.Lang.Object
	{
		readonly View view;
		int generation;

		internal ViewPropertyAnimator(View view) { this.view = view; }

		public ViewPropertyAnimator X(float value) { view.SetX(value); return this; }
		public ViewPropertyAnimator ScaleX(float value) { view.ScaleX = value; return this; }
		public ViewPropertyAnimator ScaleY(float value) { view.ScaleY = value; return this; }
		public ViewPropertyAnimator Alpha(float value) { view.Alpha = value; return this; }
		/// <summary>
		/// Delay and duration are ignored here, so nothing takes time; Android animates over them.
		/// </summary>
		public ViewPropertyAnimator SetStartDelay(long startDelay) => this;
		public ViewPropertyAnimator SetDuration(long duration) => this;

		public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable)
		{
			int gen = generation;
			view.Post(() =>
			{
				if (gen == generation)
					runnable.Run();
			});
			return this;
		}

		public void Cancel() => generation++;
	}

	public class Window : Java.Lang.Object
	{
		public Window(Context context) { }

		/// <summary>
		/// Both settings are discarded here; Android applies them to the window.
		/// </summary>
		public void SetSoftInputMode(SoftInput mode) { }
		public void SetLayout(int width, int height) { }
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	public class Display : Java.Lang.Object
	{
		internal Display() { }

		public void GetSize(Point outSize)
		{
			outSize.X = HostEnvironment.DisplayWidth;
			outSize.Y = HostEnvironment.DisplayHeight;
		}
	}

	public interface IMenuItem
	{
		int ItemId { get; }
	}
}
