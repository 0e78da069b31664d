// Stand-in for Android.Widget layouts, ScrollView, ImageView, ImageButton and ProgressBar (Mono.Android): hold their children and state; nothing is drawn.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public bool SmoothScrollingEnabled { get; set; }

		public bool FullScroll(FocusSearchDirection direction)
		{
			// ScrollY becomes int.MaxValue without clamping, since nothing here measures content;
			// Android's ScrollView clamps to the bottom of its content. Any other direction
			// scrolls to the top.
			ScrollTo(0, direction == FocusSearchDirection.Down ? int.MaxValue : 0);
			return true;
		}
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ImageView : View
	{
		Drawable drawable;
		int imageResource = -1;

		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal override void Read(XmlAttributeSet a)
		{
			base.Read(a);
			imageResource = a.Ref("src");
		}

		/// <summary>The drawable shown; one set by resource id is decoded from Resources/drawable* when first asked for.</summary>
		public Drawable Drawable => drawable ??= imageResource > 0 && BitmapFactory.DecodeResource(Context?.Resources, imageResource, null) is Bitmap b ? new BitmapDrawable(Context?.Resources, b) : null;

		public void SetImageResource(int resId)
		{
			imageResource = resId;
			drawable = null;
		}

		public virtual void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(Context?.Resources, bm));

		public void SetImageDrawable(Drawable drawable)
		{
			imageResource = -1;
			this.drawable = drawable;
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>
		/// Only clickability is on by default here; Android's ImageButton is also focusable by
		/// default.
		/// </summary>
		internal override bool ClickableByDefault => true;
	}
}
