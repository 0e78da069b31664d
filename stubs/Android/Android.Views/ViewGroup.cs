// Stand-in for Android.Views.ViewGroup and its LayoutParams (Mono.Android): an ordered list of child views; no layout pass.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
	public abstract class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		protected ViewGroup(Context context) : base(context) { }
		protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public DescendantFocusability DescendantFocusability { get; set; }
		public int ChildCount => children.Count;

		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

		public virtual void AddView(View child) => AddView(child, -1);

		public virtual void AddView(View child, int index)
		{
			if (child.Parent != null)
				throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.Parent = this;
			// An index past the end appends the child here; Android throws
			// IndexOutOfBoundsException for it.
			children.Insert(index < 0 || index > children.Count ? children.Count : index, child);
		}

		public virtual void RemoveView(View view)
		{
			if (children.Remove(view))
				view.Parent = null;
		}

		public virtual void RemoveAllViews()
		{
			foreach (var c in children)
				c.Parent = null;
			children.Clear();
		}

		internal void MoveToFront(View child)
		{
			if (children.Remove(child))
				children.Add(child);
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
				return this;
			foreach (var c in children.ToArray())
			{
				var v = c.FindViewTraversal(id);
				if (v != null)
					return v;
			}
			return null;
		}

		public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

		public override bool DispatchTouchEvent(MotionEvent e)
		{
			// Touches go to this group alone here and the intercept result is unused; Android
			// routes each touch to the child under it.
			OnInterceptTouchEvent(e);
			return base.DispatchTouchEvent(e);
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }

			public int LeftMargin { get; set; }
			public int RightMargin { get; set; }
		}
	}
}
