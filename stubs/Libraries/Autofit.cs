// Stand-in for Grantland.Widget (android-autofit): an AutofitTextView is a plain TextView; no text is resized, so TextSizeChange never fires.
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Grantland.Widget
{
	public class AutofitTextView : TextView
	{
		public AutofitTextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public float Precision { get; set; }

		public AutofitHelper AutofitHelper { get; } = new AutofitHelper();
	}

	public class AutofitHelper
	{
		internal AutofitHelper()
		{
		}

		public event EventHandler<TextSizeChangeEventArgs> TextSizeChange
		{
			add
			{
			}
			remove
			{
			}
		}

		public class TextSizeChangeEventArgs : EventArgs
		{
		}
	}
}
