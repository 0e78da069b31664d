/*
 * Lists the user's receipts and, when one is chosen, loads its plays and opens the detail page.
 * ListaScontriniActivity asks for the list through ApplicationManager.ListaScontriniRequest, and
 * the WSListaScontrini response feeds a ScontriniListFragment whose rows ScontriniListAdapter
 * draws. A tap copies the chosen InfoScontrino into concorsoManager.curScontrino and then requests
 * its plays by id. The WSScontrino response sets giocabile, stores the plays with SetEstrazioni
 * and switches to the DettagliScontrino state. curScontrino has to be filled before the play
 * request is sent, because that request reads its id.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using EvtaNix.Libs.Shared;
using EvtaNix.Utils;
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
	/// <summary>
	/// Draws each receipt row with its check code, purchase date, play counts and a status icon.
	/// Each inflated row is kept in Views so DisposeEx can free its holder.
	/// </summary>
	public class ScontriniListAdapter : ArrayAdapter<InfoScontrino>
	{
		#region Variables

		public ScontriniListFragment ownerList;
		private List<View> Views;
		private class Holder : Java.Lang.Object
		{
			public TextView lblCod { get; set; }
			public TextView lblDataScontrino { get; set; }
			public TextView lblGiocateTotali { get; set; }
			public TextView lblGiocateEffettuate { get; set; }
			public ImageView imgState { get; set; }
			public TextView lblGiocateRimaste { get; set; }

			public void DisposeEx()
			{
				lblCod = null;
				lblDataScontrino = null;
				lblGiocateTotali = null;
				lblGiocateEffettuate = null;
				imgState = null;
				lblGiocateRimaste = null;

				this.Dispose();
			}
		}

		public int curIndex = -1;

		#endregion

		#region Public Overrides

		/// <summary>
		/// The resource id is -1 because GetView inflates scontrinoListItem itself.
		/// </summary>
		public ScontriniListAdapter(Context context, ScontriniListFragment ownerList, IList<InfoScontrino> items) : base(context, -1, items)
		{
			this.ownerList = ownerList;
			Views = new List<View>();
		}
		/// <summary>
		/// Frees every recorded row's holder, clears its tag and drops the list. The adapter must
		/// not draw new rows after this call.
		/// </summary>
		public void DisposeEx()
		{
			for (int i = 0; i < Views.Count; i++)
			{
				View rowView = Views[i];

				if (rowView.Tag != null)
				{
					(rowView.Tag as Holder).DisposeEx();
					rowView.Tag = null;

					Views[i] = null;
				}
			}
			Views.Clear();
			Views = null;

			ownerList = null;
		}

		/// <summary>
		/// A recycled row reuses the Holder stored in its Tag, while a new row is inflated and
		/// recorded. All fields are then rebound for the current item.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View rowView = convertView;
			Holder holder;
			var item = GetItem(position);
			if (rowView != null)
			{
				holder = rowView.Tag as Holder;
			}
			else
			{
				LayoutInflater layoutInflater = LayoutInflater.FromContext(Context);
				rowView = layoutInflater.Inflate(Resource.Layout.scontrinoListItem, parent, false) as LinearLayout;

				holder = new Holder();

				holder.lblCod = rowView.FindViewById<TextView>(Resource.Id.lblCodScontrino);
				holder.lblDataScontrino = rowView.FindViewById<TextView>(Resource.Id.lblDataScontrino);
				holder.lblGiocateTotali = rowView.FindViewById<TextView>(Resource.Id.lblGiocateTotali);
				holder.lblGiocateEffettuate = rowView.FindViewById<TextView>(Resource.Id.lblGiocateEffettuate);
				holder.imgState = rowView.FindViewById<ImageView>(Resource.Id.statoScontrino);
				holder.lblGiocateRimaste = rowView.FindViewById<TextView>(Resource.Id.lblGiocateRimaste);

				rowView.Tag = holder;
				Views.Add(rowView);
			}

			//cod
			String s0 = item.codControllo.Substring(0, 4);
			// The code is cut into pieces of 4, 4, 3 and 3 characters, so it needs at least 14
			// characters. For example, 12345678901234 becomes *1234 5678/901/234.
			String s1 = item.codControllo.Substring(4, 4);
			String s2 = item.codControllo.Substring(8, 3);
			String s3 = item.codControllo.Substring(11, 3);

			holder.lblCod.Text = "*" + s0 + " " + s1 + "/" + s2 + "/" + s3;

			//data scontrino
			TDateTime fDataAcquisto;
			fDataAcquisto = ValidateUtils.TDateTimeFromString(item.data, new String[] { "yyyy-MM-dd" });

			holder.lblDataScontrino.Text = ValidateUtils.DateToString(fDataAcquisto.dateTime, '.', false, false);

			//stato
			holder.imgState.Visibility = ViewStates.Gone;
			// The icon and the remaining-plays label are hidden first, because a recycled row may
			// still show them from another receipt.
			holder.lblGiocateRimaste.Visibility = ViewStates.Gone;
			SetGiocateLabels(holder.lblGiocateTotali, item.giocate, Context.GetString(Resource.String.scontrino_giocate));
			SetGiocateLabels(holder.lblGiocateEffettuate, item.giocateEffettuate, Context.GetString(Resource.String.scontrino_giocateeffettuate));
			//giocabile
			var giocabilita = item.giocate - item.giocateEffettuate;
			// The remaining count is total minus played. For example, 5 and 2 give 3, and the play
			// icon shows only when that count is positive and the receipt is playable.
			if ((giocabilita > 0) && (item.giocabile))
			{
				holder.imgState.Visibility = ViewStates.Visible;
				holder.lblGiocateRimaste.Visibility = ViewStates.Visible;
				holder.imgState.SetImageResource(Resource.Drawable.scontrino_gioca);
				String giocata = Context.GetString(Resource.String.scontrino_giocaterimaste);

				// The first placeholder of the resource string is filled with "A" when exactly one
				// play remains and with "E" otherwise. For example, 3 remaining gives "3 " plus
				// the string filled with "E".
				if (giocabilita == 1)
					giocata = String.Format(giocata, "A");
				else
					giocata = String.Format(giocata, "E");
				holder.lblGiocateRimaste.Text = giocabilita + " " + giocata;
			}
			//vincite
			else if (item.vincite)
			{
				// The view icon appears only for receipts with wins that the branch above did not
				// take, meaning no playable plays are left.
				holder.imgState.Visibility = ViewStates.Visible;
				holder.imgState.SetImageResource(Resource.Drawable.scontrino_guarda);

			}

			return rowView;
		}
		#endregion

		#region Private Methods
		private void SetGiocateLabels(TextView label, int giocate, string labelText)
		{
			var txt = giocate + " " + labelText;
			var numText = giocate.ToString();
			using (var text = new SpannableString(txt))
			{
				text.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, numText.Length, SpanTypes.ExclusiveExclusive);
				text.SetSpan(new ForegroundColorSpan(ColorsManager.GialloChiaro().ToColor()), 0, numText.Length, SpanTypes.ExclusiveExclusive);
				label.TextFormatted = text;
			}
		}
		#endregion
	}

	[Activity(Label = "Le tue giocate", ParentActivity = typeof(MainActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class ListaScontriniActivity : PageControllerBase
	{
		#region Variables
		private ScontriniListFragment scontriniListFragment;
		private TextView lblTitle;
		#endregion

		#region PageControllerBase Overrides
		public ListaScontriniActivity() : base()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			// Create your application here
			SetContentView(Resource.Layout.ListaScontrini);

			// A list fragment restored by the fragment manager is removed and disposed. The list
			// then comes only from the request sent at the end of Initialize.
			scontriniListFragment = SupportFragmentManager.FindFragmentById(Resource.Id.fragmentlistascontrini) as ScontriniListFragment;
			if (scontriniListFragment != null)
			{
				var trans = SupportFragmentManager.BeginTransaction();
				trans.Remove(scontriniListFragment);
				trans.Commit();
				scontriniListFragment.DisposeEx();
				scontriniListFragment = null;
			}

			lblTitle = FindViewById<TextView>(Resource.Id.lblTitle);

			//Se la pagina non ha una sua toolBarSettings, chiama il setToolBar per settare la toolbar
			//true se si vuole mostrare per quella specifica acitivity il bodo indietro
			SetToolBar(false, string.Empty);

			// The request is sent once the layout and toolbar exist. Its answer reaches
			// ResponseSuccess as a WSListaScontrini.
			SendData<EvtaNix.bl.WSListaScontrini>();
		}

		/// <summary>
		/// The selection handler is removed before the list fragment is disposed.
		/// </summary>
		public override void DisposeEx(bool dismissController)
		{
			if (scontriniListFragment != null)
			{
				scontriniListFragment.OnSelectItem -= ScontriniListFragment_OnSelectItem;
				scontriniListFragment.DisposeEx();
				scontriniListFragment = null;
			}
			base.DisposeEx(dismissController);
		}

		public override void SetEvents()
		{
			base.SetEvents();
		}

		public override void UnsetEvents()
		{
			base.UnsetEvents();
		}

		/// <summary>
		/// Chooses the request by type parameter. The WSScontrino branch reads curScontrino.id, so
		/// it throws if no receipt was selected first.
		/// </summary>
		public override void SendData<T>()
		{
			base.SendData<T>();
			if (typeof(T) == typeof(WSListaScontrini))
			{
				ApplicationManager.ListaScontriniRequest(this);
			}
			else if (typeof(T) == typeof(WSScontrino))
			{
				ApplicationManager.ListaGiocateRequest(((EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino.id)), this);
			}

		}

		/// <summary>
		/// Routes each answer by its runtime type: a list builds the list fragment, and a single
		/// receipt leads to the detail page.
		/// </summary>
		public override void ResponseSuccess(IWSInfoEntity response, bool hideLoader = true)
		{
			base.ResponseSuccess(response, hideLoader);

			if (response is WSListaScontrini)
			{
				CreateFragment((response as WSListaScontrini).data);
			}
			else if (response is WSScontrino)
			{
				// giocabile is not copied from the list row in the selection handler; it is taken
				// only from this response.
				EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino.giocabile = (response as WSScontrino).giocabile;
				CreateDetails((response as WSScontrino).giocate.data);
			}
		}
		#endregion

		#region Response Methods
		public void SetAdapterList()
		{
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Reuses the list fragment if one is already in the slot. Commit only schedules the
		/// transaction, so ScontriniList and the handler can still be set right after it. Any
		/// exception, including one from ToList on a null array, is reported to Insights as a
		/// warning instead of being thrown.
		/// </summary>
		void CreateFragment(InfoScontrino[] infoScontrini)
		{
			try
			{
				scontriniListFragment = SupportFragmentManager.FindFragmentById(Resource.Id.fragmentlistascontrini) as ScontriniListFragment;
				if (scontriniListFragment == null)
				{
					scontriniListFragment = new ScontriniListFragment();
					var trans = SupportFragmentManager.BeginTransaction();
					trans.Replace(Resource.Id.fragmentlistascontrini, scontriniListFragment);
					trans.Commit();
				}

				scontriniListFragment.ScontriniList = infoScontrini.ToList();
				scontriniListFragment.OnSelectItem += ScontriniListFragment_OnSelectItem;
			}
			catch (Exception ex)
			{
				Insights.Report(ex, Insights.Severity.Warning);
			}
		}

		void ScontriniListFragment_OnSelectItem(object sender, ScontriniListFragment.ScontriniListEventArgs e)
		{
			// A fresh TScontrino is created for each selection, so no field carries over from a
			// previously chosen receipt.
			EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino = new TScontrino();
			EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino.id = e.scontrino.id;
			EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino.codControllo = e.scontrino.codControllo;
			EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino.data = e.scontrino.data;
			EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino.giocateTotali = e.scontrino.giocate;
			EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino.giocateEffettuate = e.scontrino.giocateEffettuate;
			EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino.vincite = e.scontrino.vincite;
			EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino.dataPrimaGiocata = e.scontrino.dataPrimaGiocata;
			// statoVerifica is cast directly to TValidazioneScontrino, so the two are matched by
			// their numeric value.
			EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino.premiValidati = (TValidazioneScontrino)e.scontrino.statoVerifica;

			// Sent only after curScontrino is filled, since the request reads its id.
			SendData<WSScontrino>();
		}

		private void CreateDetails(InfoEstrazione[] giocate)
		{
			// The plays are stored in concorsoManager before the state switch opens the detail
			// page.
			EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.SetEstrazioni(giocate);
			ApplicationManager.SetState(ApplicationStates.DettagliScontrino, this);
		}
		#endregion
	}
}
