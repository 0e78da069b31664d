/*
 * Hosts the list of plays on the current receipt inside a GamingActivity. It builds one item per
 * play, then waits for the adapter to report it is initialized before binding it. At that point it
 * takes as the current index the last index minus the number of plays already made. It then either
 * ends the receipt or marks that item active and scrolls it toward the middle of the screen. owner
 * must be set before the view is created, because SetList reads its display width, and instance
 * state is saved and restored through ConcorsoApp.
 */
using System;
using Android.OS;
using Android.Views;
using System.Collections.Generic;
using Android.Widget;
using Xamarin;
using EvtaNix.Libs.Shared;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class GamingListFragment : Android.Support.V4.App.Fragment
	{
		public GamingListFragment()
		{

		}

		//The windows that contain this fragment
		public GamingActivity owner { get; set; }

		TListView ListView;
		public GamingListAdapter adapter { get; private set; }

		public List<GamingListItem> ItemList { get; set; }


		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			//Leggi salviataggio se presente
			if (savedInstanceState != null)
			{
				//Devo ripristinare ogni volta: solo stato
				ConcorsoApp.LoadInstanceState(savedInstanceState);
			}

			CreateList();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.fine_giocate_fragment, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			//Ora è accessibile

			ListView = view.FindViewById<TListView>(Resource.Id.listView);

			//Metodi
			SetList();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			ConcorsoApp.SaveInstanceState(outState);

			base.OnSaveInstanceState(outState);
		}

		public void DisposeEx()
		{
			owner = null;

			ItemList = null;
			ListView = null;
			if (adapter != null)
			{
				adapter.OnInitialized -= Adapter_OnInitialized;
				adapter.DisposeEx();
				adapter = null;
			}
		}

		/// <summary>
		/// Returns false and leaves ItemList empty when there is no manager or no current receipt.
		/// Otherwise it adds one item per play, in receipt order.
		/// </summary>
		public bool CreateList()
		{

			//Crea lista dalla giocate
			ItemList = new List<GamingListItem>();

			if (ConcorsoApp.concorsoManager == null || ConcorsoApp.concorsoManager.curScontrino == null)
				return false;

			for (int i = 0; i < ConcorsoApp.concorsoManager.curScontrino.giocate.Count; i++)
			{
				GamingListItem item = new GamingListItem();
				item.estrazione = ConcorsoApp.concorsoManager.curScontrino.giocate[i];

				ItemList.Add(item);
			}

			return true;
		}

		public void SetList()
		{
			//Crea adapter
			int horizontalExternalMargin = (ListView.LayoutParameters as ViewGroup.MarginLayoutParams).LeftMargin;
			horizontalExternalMargin += (ListView.LayoutParameters as ViewGroup.MarginLayoutParams).RightMargin;

			// The row image width is the display width minus the list's left and right margins, so
			// 1080 - (16 + 16) gives 1048.
			int imgW = owner.DisplayWidth - horizontalExternalMargin;

			adapter = new GamingListAdapter(owner, owner, ItemList, imgW);
			adapter.OnInitialized += Adapter_OnInitialized;

		}

		void Adapter_OnInitialized(object sender, EventArgs e)
		{
			//imposta dati

			ListView.Adapter = adapter;

			ListView.Clickable = false;
			ListView.ItemsCanFocus = true;

			ListView.DescendantFocusability = DescendantFocusability.AfterDescendants;
			ListView.DividerHeight = 0;

			// Starts at the last index and subtracts one for each play already made. For example,
			// 5 plays with 2 made give 4 - 2 = 2, and with all 5 made the result is -1.
			adapter.curIdx = ItemList.Count - 1;

			for (int i = ItemList.Count - 1; i >= 0; i--)
			{
				if (ItemList[i].estrazione.giocata)
				{
					adapter.curIdx--;
				}
			}

			// The owner receives the adapter in every case, including the End path below.
			owner.gaming = adapter;

			// With no play left the receipt is over, as after confirming its last play.
			if (adapter.curIdx < 0)
			{
				adapter.End();
				return;
			}

			SetCurItemActive();

			owner.SetGamingTitle(adapter.curIdx);

		}

		public void SetCurItemActive()
		{
			// Clears every item first so that only the item at curIdx is active afterwards. This
			// relies on the adapter holding the same items as ItemList.
			SetAllItems(false);

			var item = adapter.GetItem(adapter.curIdx);
			item.active = true;
			owner.curEstrazione = item.estrazione;

			adapter.DisableGratta = false;

			//Aggiorna dati
			adapter.NotifyDataSetChanged();

			ScrollToSelected();

		}

		void SetAllItems(bool active)
		{
			//active oppure no
			for (int i = 0; i < ItemList.Count; i++)
			{
				GamingListItem item = adapter.GetItem(i);
				item.active = active;
			}
		}

		public void ScrollToSelected()
		{
			//Scorri, ma se occorre rallenta
			DeterminedScrollTo(ListView, adapter.curIdx);
		}

		/// <summary>
		/// Re-issues the same smooth scroll every 100 ms until ten requests have been made, about
		/// one second in all; attempts is incremented before the delayed call captures it. The top
		/// offset centres the row: with a display height of 1920 and imgH of 400 it is 960 - 200 -
		/// 64 = 696 px. Exceptions are reported to Insights instead of propagating.
		/// </summary>
		void DeterminedScrollTo(Android.Widget.ListView listView, int index, int attempts = 0)
		{
			if (listView == null)
				return;

			{
				try
				{
					if (attempts < 10)
					{
						attempts++;

						listView.SmoothScrollToPositionFromTop(index, Convert.ToInt32(owner.DisplayHeight / 2f - adapter.imgH / 2f - 64f));

						listView.PostDelayed(() =>
						  {
							  DeterminedScrollTo(listView, index, attempts);

						  }, 100);
					}

				}
				catch (Exception ex)
				{
					Insights.Report(ex);
				}
			}
		}

		public void EnableScroll(bool enableScroll)
		{
		}


	}

	public class TListView : ListView
	{
		public TListView(Android.Content.Context context) : base(context)
		{
			Initialize();
		}

		public TListView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public TListView(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{

		}

		/// <summary>
		/// Returning false means the list never takes over a touch sequence that started on a
		/// child, so the rows receive the whole gesture.
		/// </summary>
		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			return false;
		}
	}

}
