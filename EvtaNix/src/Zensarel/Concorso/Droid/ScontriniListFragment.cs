/*
 * List fragment for the user's receipts. It builds a ScontriniListAdapter from ScontriniList when
 * SetList runs, and turns a row tap into an OnSelectItem event carrying that row's InfoScontrino.
 * ScontriniList has to be assigned before SetList runs, since the adapter is built from it then.
 */
using System;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using EvtaNix.Libs.Shared;
using EvtaNix.Utils;
using Java.Lang;
using Newtonsoft.Json;
using Android.Support.V4.App;
using System.Collections.Generic;
using Lyft.Scissors;
using Xamarin.Facebook;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Share.Widget;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share;
using CalligraphyBindings;
using Android.Content.Res;
using Android.Support.V7.App;
using Xamarin;
using Android.Graphics;
using System.Collections;
using Plugin.Media;
using Android.Provider;
using Plugin.Media.Abstractions;
using Org.Json;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class ScontriniListFragment : BaseListFragment
	{
		#region Variables

		public EventHandler<ScontriniListEventArgs> OnSelectItem { get; set; }
		public ScontriniListAdapter adapter { get; private set; }

		public IList<InfoScontrino> ScontriniList { get; set; }
		#endregion

		#region Implementation Methods
		public override bool CreateList()
		{
			return true;
		}

		/// <summary>
		/// The divider between rows is 4 dp, converted to pixels with the display density. For
		/// example, a density of 3.0 gives 12 px.
		/// </summary>
		public override void SetList()
		{
			adapter = new ScontriniListAdapter(OwnerActivity, this, ScontriniList);
			ListAdapter = adapter;
			ListView.DividerHeight = Convert.ToInt32(4 * Activity.Application.Resources.DisplayMetrics.Density);
			base.SetList();
		}

		/// <summary>
		/// Looks up the tapped row through the adapter and raises OnSelectItem only if a handler is
		/// attached.
		/// </summary>
		public override void ShowDetails(int position)
		{
			var scontrino = adapter.GetItem(position);
			if (OnSelectItem != null)
				OnSelectItem(this, new ScontriniListEventArgs { scontrino = scontrino });
		}
		#endregion

		#region Dispose Pattern
		/// <summary>
		/// Frees the adapter's row holders and drops the list before the base disposal runs.
		/// </summary>
		public override void DisposeEx()
		{
			if (adapter != null)
			{
				adapter.DisposeEx();
				adapter = null;
			}
			ScontriniList = null;
			base.DisposeEx();
		}
		#endregion

		#region ScontriniListEventArgs
		public class ScontriniListEventArgs : EventArgs
		{
			public InfoScontrino scontrino { get; set; }
		}
		#endregion
	}
}
