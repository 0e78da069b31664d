// Stand-in for Android.Views.View (Mono.Android): holds its state (id, visibility, position, focus, layout params) and raises its events.
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
	public enum TextAlignment { Center = 4 }
	public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824 }
	public enum FocusSearchDirection { Down = 130 }
	public enum DescendantFocusability { BeforeDescendants = 131072, AfterDescendants = 262144, BlockDescendants = 393216 }

	public interface IViewParent { }

	public class View : Java.Lang.Object
	{
		/// <summary>
		/// Here one focused view is kept for the whole process; Android keeps focus separately for
		/// each window.
		/// </summary>
		static View focused;
		EventHandler click;
		IOnTouchListener touchListener;
		ViewPropertyAnimator animator;
		internal int minWidth = -1, maxWidth = int.MaxValue;
		float x, y;

		public View(Context context)
		{
			Context = context;
			Clickable = Focusable = Editable;
			Clickable |= ClickableByDefault;
		}

		public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
		{
			if (attrs is XmlAttributeSet a)
				Read(a);
		}

		/// <summary>Reads this view's XML attributes (each subclass adds its own).</summary>
		internal virtual void Read(XmlAttributeSet a)
		{
			Id = a.Ref("id");
			var v = a.Get("visibility");
			Visibility = v == "gone" ? ViewStates.Gone : v == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			Enabled = a.Bool("enabled", true);
			Clickable = a.Bool("clickable", Clickable);
			Focusable = a.Bool("focusable", Focusable);
		}

		internal virtual bool Editable => false;
		internal virtual bool ClickableByDefault => false;

		public Context Context { get; }
		public int Id { get; set; } = -1;
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Clickable { get; set; }
		public bool Focusable { get; set; }
		public bool IsFocused => focused == this;
		public Java.Lang.Object Tag { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public IViewParent Parent { get; internal set; }
		public float Alpha { get; set; } = 1;
		public float Rotation { get; set; }
		public float ScaleX { get; set; } = 1;
		public float ScaleY { get; set; } = 1;
		public TextAlignment TextAlignment { get; set; }
		public Color DrawingCacheBackgroundColor { get; set; }
		public int ScrollX { get; private set; }
		public int ScrollY { get; private set; }
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		/// <summary>
		/// This is always null here; on Android a view that is attached to a window returns that
		/// window's token.
		/// </summary>
		public IBinder WindowToken => null;
		public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();

		public float GetX() => x;
		public float GetY() => y;
		public void SetX(float value) => x = value;
		public void SetY(float value) => y = value;

		public event EventHandler Click
		{
			add { click += value; Clickable = true; }
			remove { click -= value; }
		}

		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public virtual bool PerformClick()
		{
			if (click == null)
				return false;
			click(this, EventArgs.Empty);
			return true;
		}

		public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;

		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			if (Enabled && touchListener != null && touchListener.OnTouch(this, e))
				return true;
			if (Enabled && Touch != null)
			{
				var args = new TouchEventArgs(true, e);
				Touch(this, args);
				if (args.Handled)
					return true;
			}
			return OnTouchEvent(e);
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			if (!Clickable)
				return false;
			if (Enabled && e.Action == MotionEventActions.Up)
				PerformClick();
			return true;
		}

		public bool RequestFocus()
		{
			if (!Focusable || !Enabled || Visibility != ViewStates.Visible)
				return false;
			if (focused != this)
			{
				var old = focused;
				focused = this;
				old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
				FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
			}
			return true;
		}

		public void ClearFocus()
		{
			if (focused != this)
				return;
			focused = null;
			FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
		}

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public View FindViewById(int id) => id == -1 ? null : FindViewTraversal(id);

		internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

		/// <summary>
		/// The color is ignored here; Android fills the view's background with it.
		/// </summary>
		public void SetBackgroundColor(Color color) { }

		public void Invalidate() { }
		public void ClearAnimation() { }

		public void ScrollTo(int x, int y)
		{
			ScrollX = x;
			ScrollY = y;
		}

		public void BringToFront()
		{
			if (Parent is ViewGroup g)
				g.MoveToFront(this);
		}

		public ViewPropertyAnimator Animate() => animator ??= new ViewPropertyAnimator(this);

		public bool Post(Action action) => PostDelayed(action, 0);

		// As on a device, the view of a destroyed activity runs no posted action.
		public bool PostDelayed(Action action, long delayMillis) =>
			new Handler(Looper.MainLooper).PostDelayed(() => { if (!(Context is Android.App.Activity a && a.IsDestroyed)) action(); }, delayMillis);

		/// <summary>A size from an exact spec, else the layout parameters, else the content (a TextView's text).</summary>
		public void Measure(int widthMeasureSpec, int heightMeasureSpec)
		{
			var lp = LayoutParameters;
			MeasuredWidth = Size(widthMeasureSpec, lp?.Width ?? ViewGroup.LayoutParams.WrapContent, true);
			MeasuredHeight = Size(heightMeasureSpec, lp?.Height ?? ViewGroup.LayoutParams.WrapContent, false);
		}

		int Size(int spec, int param, bool width)
		{
			int size = MeasureSpec.GetSize(spec);
			if (MeasureSpec.GetMode(spec) == MeasureSpecMode.Exactly)
				return size;
			// When the spec is not exact, match_parent takes the whole display size and
			// wrap_content the content size, and the spec's limit is ignored; Android's default
			// onMeasure never reads the layout parameters and uses the spec size for any mode
			// other than unspecified.
			int s = param >= 0 ? param : param == ViewGroup.LayoutParams.MatchParent ? (width ? HostEnvironment.DisplayWidth : HostEnvironment.DisplayHeight) : ContentSize(width);
			return width ? Math.Min(Math.Max(s, minWidth), maxWidth) : s;
		}

		internal virtual int ContentSize(bool width) => 0;

		protected override void Dispose(bool disposing)
		{
			if (focused == this)
				focused = null;
			base.Dispose(disposing);
		}

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | ((int)mode & unchecked((int)0xC0000000));
			public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
			public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
		}

		public interface IOnTouchListener
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }

			public bool HasFocus { get; }
		}
	}

	public class ViewTreeObserver : Java.Lang.Object
	{
		/// <summary>
		/// Handlers are neither stored nor raised here; Android raises GlobalLayout after each
		/// layout pass.
		/// </summary>
		public event EventHandler GlobalLayout { add { } remove { } }
	}
}
