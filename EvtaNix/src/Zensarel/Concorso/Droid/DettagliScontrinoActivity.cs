/*
 * Shows the detail page for the receipt held in ConcorsoApp.concorsoManager.curScontrino.
 * DettagliScontrinoActivity only hosts DettagliScontrinoFragment in the fragDettagliScontrino slot
 * and forwards UpdateLayout and DisposeEx to it. The fragment reads the shared receipt and fills
 * in its check code, dates and play counts. It then decides which of the play button, validation
 * text, win list and not-playable notice to show. When the receipt has wins, it places a
 * PremiListFragment in its child slot, sized from the winning plays, and PremiListAdapter draws
 * prize rows with their name and euro value. If curScontrino is null, the fragment leaves every
 * view unfilled.
 */
using System;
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
	[Activity(Label = "Le tue giocate", ParentActivity = typeof(ListaScontriniActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class DettagliScontrinoActivity : PageControllerBase
	{
		#region Variables
		/// <summary>
		/// The fragment shown in fragDettagliScontrino, kept so UpdateLayout and DisposeEx can
		/// reach it; it is null after DisposeEx.
		/// </summary>
		private DettagliScontrinoFragment dettagliScontrinoFragment;
		#endregion

		#region Constructors
		public DettagliScontrinoActivity() : base()
		{
		}

		#endregion

		#region PageControllerBase
		/// <summary>
		/// The content view has to be set here, because UpdateLayout looks up fragDettagliScontrino
		/// inside this layout.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			// Create your application here
			SetContentView(Resource.Layout.ScontrinoDetails);

			//Se la pagina non ha una sua toolBarSettings, chiama il setToolBar per settare la toolbar
			//true se si vuole mostrare per quella specifica acitivity il bodo indietro
			SetToolBar(false, string.Empty);
		}

		/// <summary>
		/// On the first call the slot is empty, so a new fragment is committed, and it fills itself
		/// in OnViewCreated once its view exists. On later calls the existing fragment redraws from
		/// the current curScontrino.
		/// </summary>
		public override void UpdateLayout()
		{
			base.UpdateLayout();

			dettagliScontrinoFragment = SupportFragmentManager.FindFragmentById(Resource.Id.fragDettagliScontrino) as DettagliScontrinoFragment;
			if (dettagliScontrinoFragment == null)
			{
				dettagliScontrinoFragment = DettagliScontrinoFragment.NewInstance();
				var trans = SupportFragmentManager.BeginTransaction();
				trans.Replace(Resource.Id.fragDettagliScontrino, dettagliScontrinoFragment);
				trans.Commit();
			}
			else
			{
				dettagliScontrinoFragment.UpdateLayout();
			}
		}

		/// <summary>
		/// The fragment's view references are released before the base tears down the activity, and
		/// the field is cleared so a second call does nothing.
		/// </summary>
		public override void DisposeEx(bool dismissController)
		{
			if (dettagliScontrinoFragment != null)
			{
				dettagliScontrinoFragment.DisposeEx();
				dettagliScontrinoFragment = null;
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

		public override void SendData<T>()
		{
			base.SendData<T>();
		}

		public override void ResponseSuccess(IWSInfoEntity response, bool hideLoader = true)
		{
			base.ResponseSuccess(response, hideLoader);
		}
		#endregion
	}

	/// <summary>
	/// Adapter for prize rows built from InfoEstrazione items. Each row inflated here is recorded
	/// in Views so DisposeEx can later free the holder stored in its Tag.
	/// </summary>
	public class PremiListAdapter : ArrayAdapter<InfoEstrazione>
	{
		#region Variables
		public PremiListFragment ownerList;
		private TValidazioneScontrino premiValidati;
		bool ritiraPremio;
		private List<View> Views;
		/// <summary>
		/// Caches a row's child views so recycled rows skip FindViewById. It derives from
		/// Java.Lang.Object so it can be stored in View.Tag.
		/// </summary>
		private class Holder : Java.Lang.Object
		{
			public TextView lblNomePremio { get; set; }
			public TextView lblValorePremio { get; set; }
			public FrameLayout btnRitiraPremio { get; set; }
			public TextView lblRitiraPremio { get; set; }

			public void DisposeEx()
			{
				lblNomePremio = null;
				lblValorePremio = null;
				btnRitiraPremio = null;
				lblRitiraPremio = null;

				this.Dispose();
			}
		}

		public int curIndex = -1;

		#endregion

		#region Public Overrides

		/// <summary>
		/// The resource id is -1 because GetView inflates premioListItem itself, so the base
		/// adapter never inflates a layout.
		/// </summary>
		public PremiListAdapter(Context context, PremiListFragment ownerList, IList<InfoEstrazione> items, TValidazioneScontrino premiValidati) : base(context, -1, items)
		{
			this.ownerList = ownerList;
			this.premiValidati = premiValidati;
			ritiraPremio = true;
			Views = new List<View>();
		}
		/// <summary>
		/// Frees the holder of every row inflated so far and clears its tag, then drops the list.
		/// Because Views becomes null, the adapter must not draw new rows afterwards.
		/// </summary>
		public void DisposeEx()
		{
			ownerList = null;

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
		}

		/// <summary>
		/// A recycled convertView already carries its Holder in Tag, so only a fresh row is
		/// inflated, bound and added to Views. The text is set on every call, because a recycled
		/// row still shows the previous item.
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
				rowView = layoutInflater.Inflate(Resource.Layout.premioListItem, parent, false) as LinearLayout;

				holder = new Holder();

				holder.lblNomePremio = rowView.FindViewById<TextView>(Resource.Id.lblNomePremio);
				holder.lblValorePremio = rowView.FindViewById<TextView>(Resource.Id.lblValorePremio);
				holder.lblRitiraPremio = rowView.FindViewById<TextView>(Resource.Id.lblRitiraPremio);
				holder.btnRitiraPremio = rowView.FindViewById<FrameLayout>(Resource.Id.btnRitiraPremio);

				rowView.Tag = holder;
				Views.Add(rowView);
			}
			
			// btnRitiraPremio is hidden on every row, whether the row is new or recycled.
			holder.btnRitiraPremio.Visibility = ViewStates.Gone;
			
			holder.lblNomePremio.Text = item.premio.ToUpper();
			// "C0" with the it-IT culture gives a currency string with no decimals, with a dot as
			// the group separator and the euro sign.
			holder.lblValorePremio.Text = item.premioValore.ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture("it-IT"));

			return rowView;
		}
		#endregion
	}

	public class DettagliScontrinoFragment : Android.Support.V4.App.Fragment
	{
		#region Variables
		private PremiListFragment premiListFragment;
		private TextView lblTitle;
		private TextView lblCodScontrino;
		private TextView lblDataScontrino;
		private TextView lblDataGiocata;
		private TextView lblGiocateTotali;
		private TextView lblGiocateEffettuate;
		private Button btnPlay;
		private LinearLayout premiListContainer;
		private TextView lblHaiVinto;
		private TextView lblValidazione;
		private TextView lblNonGiocabile;
		private ScrollView scrollView;

		#endregion

		#region Constructors
		public DettagliScontrinoFragment()
		{
		}
		public static DettagliScontrinoFragment NewInstance()
		{
			return new DettagliScontrinoFragment();
		}
		#endregion

		#region Android Overrides
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// On recreation, the bundle goes to ConcorsoApp.LoadInstanceState, the counterpart of
			// the SaveInstanceState call in OnSaveInstanceState.
			if (savedInstanceState != null)
				EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.LoadInstanceState(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.fragmentdettagliscontrino,
				container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			lblTitle = view.FindViewById<TextView>(Resource.Id.lblTitle);
			lblCodScontrino = view.FindViewById<TextView>(Resource.Id.lblCodScontrino);
			lblDataScontrino = view.FindViewById<TextView>(Resource.Id.lblDataScontrino);
			lblDataGiocata = view.FindViewById<TextView>(Resource.Id.lblDataGiocata);
			lblGiocateTotali = view.FindViewById<TextView>(Resource.Id.lblGiocateTotali);
			lblGiocateEffettuate = view.FindViewById<TextView>(Resource.Id.lblGiocateEffettuate);
			btnPlay = view.FindViewById<Button>(Resource.Id.btnPlay);
			premiListContainer = view.FindViewById<LinearLayout>(Resource.Id.premiContainer);
			lblHaiVinto = view.FindViewById<TextView>(Resource.Id.lblHaiVinto);
			lblValidazione = view.FindViewById<TextView>(Resource.Id.lblValidazione);
			scrollView = view.FindViewById<ScrollView>(Resource.Id.scontrinoInnerScroll);
			lblNonGiocabile = view.FindViewById<TextView>(Resource.Id.lblNonGiocabile);
			// UpdateLayout runs only after every field is bound, since it writes to all of them.
			UpdateLayout();
		}

		public override void OnResume()
		{
			base.OnResume();
			// The click handler is attached only while the fragment is resumed. Pairing it with
			// the removal in OnPause stops repeated resumes from stacking handlers.
			btnPlay.Click += BtnPlay_Click;
		}

		public override void OnPause()
		{
			base.OnPause();
			btnPlay.Click -= BtnPlay_Click;
		}

		/// <summary>
		/// Clears the view references. It also unsubscribes from the prize fragment before
		/// disposing it, so that fragment keeps no delegate pointing back here.
		/// </summary>
		public void DisposeEx()
		{
			lblTitle = null;
			lblCodScontrino = null;
			lblDataScontrino = null;
			lblDataGiocata = null;
			lblGiocateTotali = null;
			lblGiocateEffettuate = null;
			btnPlay = null;
			premiListContainer = null;
			lblHaiVinto = null;
			lblValidazione = null;
			scrollView = null;
			lblNonGiocabile = null;

			if (premiListFragment != null)
			{
				premiListFragment.OnSelectItem -= PremiListFragment_OnSelectItem;
				premiListFragment.DisposeEx();
				premiListFragment = null;
			}
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			// The shared app state is written into the bundle before the base saves the fragment's
			// own state.
			EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.SaveInstanceState(outState);
			base.OnSaveInstanceState(outState);
		}
		#endregion

		#region Public Methods
		public void UpdateLayout()
		{
			// When no receipt is selected, nothing is drawn and the views keep whatever they held.
			if (EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino == null)
				return;
			var scontrino = EvtaNix.Zensarel.Concorso.Droid.ConcorsoApp.concorsoManager.curScontrino;

			//cod scontrino
			String s0 = scontrino.codControllo.Substring(0, 4);
			// The check code is cut into pieces of 4, 4, 3 and 3 characters, so it needs at least
			// 14 characters or Substring throws. For example, 12345678901234 becomes *1234
			// 5678/901/234.
			String s1 = scontrino.codControllo.Substring(4, 4);
			String s2 = scontrino.codControllo.Substring(8, 3);
			String s3 = scontrino.codControllo.Substring(11, 3);

			lblCodScontrino.Text = "*" + s0 + " " + s1 + "/" + s2 + "/" + s3;

			//data scontrino
			TDateTime fDataAcquisto;
			// The purchase date is parsed with the year-month-day pattern and shown with '.' as
			// the separator.
			fDataAcquisto = ValidateUtils.TDateTimeFromString(scontrino.data, new String[] { "yyyy-MM-dd" });

			lblDataScontrino.Text = ValidateUtils.DateToString(fDataAcquisto.dateTime, '.', false, false);
			
			// Every optional element is hidden first, because the same views are reused when
			// UpdateLayout runs again for another receipt.
			premiListContainer.Visibility = ViewStates.Gone;
			btnPlay.Visibility = ViewStates.Gone;
			lblHaiVinto.Visibility = ViewStates.Gone;
			lblValidazione.Visibility = ViewStates.Gone;
			lblNonGiocabile.Visibility = ViewStates.Gone;
			SetGiocateLabels(lblGiocateTotali, scontrino.giocateTotali, Context.GetString(Resource.String.scontrino_giocate));
			SetGiocateLabels(lblGiocateEffettuate, scontrino.giocateEffettuate, Context.GetString(Resource.String.scontrino_giocateeffettuate));
			SetDataGiocata(scontrino);
			// This is one chain, so only its first matching case applies. With 5 total plays, 2
			// played and giocabile set, only the play button shows, even if vincite is true. With
			// no plays left and vincite set, the validation text, the win header and the prize
			// list show. With no wins, only an Errore state shows the error text.
			if ((scontrino.giocateTotali > scontrino.giocateEffettuate) && (scontrino.giocabile)){
				btnPlay.Visibility = ViewStates.Visible;
			}else if (scontrino.vincite) {
				// The same label carries either the error text or the congratulations text,
				// depending on premiValidati.
				if(scontrino.premiValidati == TValidazioneScontrino.Errore){
					lblValidazione.Visibility = ViewStates.Visible;
					lblValidazione.Text = Context.GetString(Resource.String.validazione_errore);
				}else {
					lblValidazione.Visibility = ViewStates.Visible;
					lblValidazione.Text = Context.GetString(Resource.String.scontrino_congratulazioni);
				}
				premiListContainer.Visibility = ViewStates.Visible;
				lblHaiVinto.Visibility = ViewStates.Visible;
				CreatePremiList(scontrino);
			} else if (scontrino.premiValidati == TValidazioneScontrino.Errore) {
				lblValidazione.Visibility = ViewStates.Visible;
				lblValidazione.Text = Context.GetString(Resource.String.validazione_errore);
			}
			
			// This check sits outside the chain. A receipt that still has plays but is not
			// playable gets the notice alongside whatever the chain showed.
			if ((!scontrino.giocabile) && (scontrino.giocateTotali > scontrino.giocateEffettuate)) {
				lblNonGiocabile.Visibility = ViewStates.Visible;
				lblNonGiocabile.Text = Context.GetString(Resource.String.scontrino_completato);
			}
			// The scroll resets to the top so a newly shown receipt starts from its beginning.
			scrollView.ScrollTo(0, 0);
		}
		#endregion

		#region Private Methods
		private void CreatePremiList(TScontrino curScontrino)
		{
			//Adattare l'altezza del containter alla view
			if (curScontrino == null || curScontrino.giocate == null)
				return;
			// Each winning play adds 48 dp of row plus 4 dp of divider. For example, 3 wins give
			// 156 dp, and a display density of 2.0 turns that into 312 px.
			var rowHeight = 48;
			var dividerHeight = 4;
			var premiListHeight = 0;
			for (var i = 0; i < curScontrino.giocate.Count; i++)
			{
				if (curScontrino.giocate[i].vincita)
					premiListHeight += rowHeight + dividerHeight;
			}
			var par = premiListContainer.LayoutParameters;
			// The height is computed in dp and multiplied by the display density to get pixels.
			// Convert.ToInt32 rounds the result rather than truncating it.
			par.Height = Convert.ToInt32(premiListHeight * Activity.Application.Resources.DisplayMetrics.Density);
			premiListContainer.LayoutParameters = par;

			// The prize list sits in this fragment's view, so this fragment's child manager holds it.
			// An existing prize fragment is reused rather than added twice.
			premiListFragment = ChildFragmentManager.FindFragmentById(Resource.Id.premiContainer) as PremiListFragment;
			if (premiListFragment == null)
			{
				premiListFragment = new PremiListFragment();
				var trans = ChildFragmentManager.BeginTransaction();
				trans.Replace(Resource.Id.premiContainer, premiListFragment);
				trans.Commit();
			}

			// Removing the handler before adding it keeps exactly one subscription when
			// CreatePremiList runs again on a reused fragment.
			premiListFragment.OnSelectItem -= PremiListFragment_OnSelectItem;
			premiListFragment.OnSelectItem += PremiListFragment_OnSelectItem;
		}
		#endregion

		#region Event Handlers
		private void BtnPlay_Click(object sender, EventArgs e)
		{
			// Moves the application to the Gaming state, with the host activity as the context.
			ApplicationManager.SetState(ApplicationStates.Gaming, this.Activity);
		}

		private void PremiListFragment_OnSelectItem(object sender, PremiListFragment.PremioListEventArgs e)
		{

		}
		#endregion

		#region Private Methods
		/// <summary>
		/// The count is bold and coloured with ColorsManager.GialloChiaro, covering only its own
		/// digits. For example, giocate 12 yields "12 " plus labelText, with the spans covering
		/// indices 0 to 2.
		/// </summary>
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
		/// <summary>
		/// The label is always shown. With no dataPrimaGiocata it shows only the italic no-play
		/// text; otherwise it shows the prefix in italic followed by the date in bold.
		/// </summary>
		private void SetDataGiocata(TScontrino scontrino)
		{
			lblDataGiocata.Visibility = ViewStates.Visible;
			TDateTime fDataGiocata = null;
			if (!String.IsNullOrEmpty(scontrino.dataPrimaGiocata))
			{
				fDataGiocata = ValidateUtils.TDateTimeFromString(scontrino.dataPrimaGiocata, new String[] { "yyyy-MM-dd HH:mm:ss" });
			}
			string prefix = string.Empty;
			if (fDataGiocata == null)
			{
				prefix = "Nessuna giocata effettuata";
			}
			else
			{
				prefix = "Giocato il ";
			}
			string txtData = string.Empty;

			if (fDataGiocata != null)
			{
				String dataGiocatastr = ValidateUtils.DateToString(fDataGiocata.dateTime, '/', true, false);
				txtData = prefix + dataGiocatastr;
				// The text starts with the prefix, which holds no digits, so the date is found
				// right after it, at index 11, the length of "Giocato il ".
				int startIdx = txtData.IndexOf(dataGiocatastr, System.StringComparison.CurrentCultureIgnoreCase);
				using (var text = new SpannableString(txtData))
				{
					text.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Italic), 0, prefix.Length, SpanTypes.ExclusiveExclusive);
					text.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), startIdx, startIdx + dataGiocatastr.Length, SpanTypes.ExclusiveExclusive);
					lblDataGiocata.TextFormatted = text;
				}
			}
			else
			{
				txtData = prefix;
				using (var text = new SpannableString(txtData))
				{
					text.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Italic), 0, txtData.Length, SpanTypes.ExclusiveExclusive);
					lblDataGiocata.TextFormatted = text;
				}
			}

		}
		#endregion
	}
}
