// Stand-in for Android.Widget AdapterView, ListView, Spinner and the adapters (Mono.Android): rows come from the adapter's GetView on the looper, as a layout pass would build them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum ChoiceMode { None = 0, Single = 1 }

	public interface IAdapter : Android.Runtime.IJavaObject, IDisposable
	{
		int Count { get; }
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public interface IListAdapter : IAdapter { }

	public interface ISpinnerAdapter : IAdapter { }

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		internal event Action Changed;

		public abstract int Count { get; }
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual void NotifyDataSetChanged() => Changed?.Invoke();
	}

	public class ArrayAdapter<T> : BaseAdapter
	{
		readonly List<T> items;
		readonly int resource;

		public ArrayAdapter(Context context, int textViewResourceId) : this(context, textViewResourceId, new List<T>()) { }
		public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, (IList<T>)objects) { }

		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
		{
			Context = context;
			resource = textViewResourceId;
			items = new List<T>(objects);
		}

		public Context Context { get; }
		public override int Count => items.Count;

		public T GetItem(int position) => items[position];
		public override long GetItemId(int position) => position;

		/// <summary>
		/// The resource is ignored here; Android's ArrayAdapter uses it to build a spinner's
		/// drop-down rows.
		/// </summary>
		public void SetDropDownViewResource(int resource) { }

		/// <summary>The row layout (a TextView) showing the item's ToString.</summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// A null item leaves the row's text empty here, whereas Android's ArrayAdapter fails
			// when it calls toString on it.
			var view = convertView ?? LayoutInflater.From(Context).Inflate(resource, parent, false);
			((TextView)view).Text = items[position]?.ToString();
			return view;
		}
	}

	public abstract class AdapterView : ViewGroup
	{
		public const int InvalidPosition = -1;
		IAdapter adapter;
		int selected = InvalidPosition, notified = InvalidPosition;
		bool layoutPending;

		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		public int SelectedItemPosition => selected;

		internal IAdapter RawAdapter
		{
			get => adapter;
			set
			{
				if (adapter is BaseAdapter old)
					old.Changed -= DataChanged;
				adapter = value;
				if (value is BaseAdapter b)
					b.Changed += DataChanged;
				selected = value != null && value.Count > 0 ? 0 : InvalidPosition;
				notified = InvalidPosition;
				RemoveAllViews();
				DataChanged();
			}
		}

		/// <summary>Selects a row; ItemSelected follows on the looper, as after Android's layout pass.</summary>
		public virtual void SetSelection(int position)
		{
			selected = position;
			DataChanged();
		}

		public virtual bool PerformItemClick(View view, int position, long id)
		{
			if (ItemClick == null)
				return false;
			ItemClick(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}

		void DataChanged()
		{
			if (layoutPending)
				return;
			layoutPending = true;
			Post(() =>
			{
				layoutPending = false;
				Layout();
			});
		}

		/// <summary>Rebuilds the children from the adapter (a spinner shows its selected row only) and reports a new selection.</summary>
		void Layout()
		{
			var old = Enumerable.Range(0, ChildCount).Select(GetChildAt).ToList();
			RemoveAllViews();
			int n = adapter?.Count ?? 0;
			bool spinner = this is Spinner;
			if (selected >= n)
				selected = n - 1;
			// A list view builds a row for every item here, while Android's ListView builds only
			// the rows that fit on screen; a spinner builds only its selected row.
			for (int i = spinner ? selected : 0; i >= 0 && i < (spinner ? selected + 1 : n); i++)
				AddView(adapter.GetView(i, spinner ? old.FirstOrDefault() : i < old.Count ? old[i] : null, this));
			if (selected == notified)
				return;
			notified = selected;
			if (selected >= 0)
				ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(spinner ? 0 : selected), selected, selected));
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class ItemSelectedEventArgs : ItemClickEventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
		}
	}

	public class ListView : AdapterView
	{
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public IListAdapter Adapter { get => (IListAdapter)RawAdapter; set => RawAdapter = value; }
		public ChoiceMode ChoiceMode { get; set; }
		public bool ItemsCanFocus { get; set; }
		public Drawable Divider { get; set; }
		public int DividerHeight { get; set; }
		public int CheckedItemPosition { get; private set; } = InvalidPosition;

		/// <summary>
		/// Neither call has any effect here; Android sets the row highlight and scrolls the list.
		/// </summary>
		public void SetSelector(int resID) { }
		public void SmoothScrollToPositionFromTop(int position, int offset) { }

		public void SetItemChecked(int position, bool value)
		{
			if (ChoiceMode == ChoiceMode.None)
				return;
			if (value)
				CheckedItemPosition = position;
			else if (CheckedItemPosition == position)
				CheckedItemPosition = InvalidPosition;
		}

		public override bool PerformItemClick(View view, int position, long id)
		{
			SetItemChecked(position, true);
			return base.PerformItemClick(view, position, id);
		}

		public IParcelable OnSaveInstanceState() => new SavedState { Checked = CheckedItemPosition };

		public void OnRestoreInstanceState(IParcelable state)
		{
			if (state is SavedState s)
				CheckedItemPosition = s.Checked;
		}

		sealed class SavedState : Java.Lang.Object, IParcelable
		{
			public int Checked;
		}
	}

	public class Spinner : AdapterView
	{
		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public ISpinnerAdapter Adapter { get => (ISpinnerAdapter)RawAdapter; set => RawAdapter = value; }
	}
}
