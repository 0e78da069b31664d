/*
 * Adapts prize items to rows. Each row shows the prize name in upper case and its value as whole
 * euros, and every inflated row is kept in Views so DisposeEx can release their holders.
 */
using System;
using System.Collections.Generic;

using Android.Widget;
using Android.Content;

using Android.Views;
using Android.Views.Animations;
using System.Globalization;


namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class GamingPremiListAdapter : ArrayAdapter<GamingPremiItem>
	{

		List<View> Views;

		public int curIndex = -1;

		/// <summary>
		/// The -1 resource id is never used, because GetView inflates its own row layout.
		/// </summary>
		public GamingPremiListAdapter(Context context, IList<GamingPremiItem> items) : base(context, -1, items)
		{
			Views = new List<View>();
		}

		/// <summary>
		/// Views is null after this runs, so the adapter must not be asked for rows again.
		/// </summary>
		public void DisposeEx()
		{

			for (int i = 0; i < Views.Count; i++)
			{
				var view = Views[i];

				if (view.Tag != null)
				{
					(view.Tag as Holder).DisposeEx();
					view.Tag = null;
					Views[i] = null;
				}
			}

			Views.Clear();

			Views = null;

		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{

			View row = convertView;

			Holder holder;
			var item = GetItem(position);

			// A recycled row already carries its Holder in Tag. Only new rows are inflated, tagged
			// and added to Views.
			if (row != null)
			{
				holder = row.Tag as Holder;

			}
			else
			{
				var inflater = LayoutInflater.FromContext(this.Context);

				row = inflater.Inflate(Resource.Layout.fine_giocate_vincita_riga, parent, false) as LinearLayout;

				holder = new Holder();
				holder.lblNomePremio = row.FindViewById<TextView>(Resource.Id.lblNomePremio);
				holder.lblValorePremio = row.FindViewById<TextView>(Resource.Id.lblValorePremio);

				row.Tag = holder;

				Views.Add(row);
			}

			//Imposta riga
			holder.lblNomePremio.Text = item.nomePremio.ToUpper();
			holder.lblValorePremio.Text = item.valorePremio.ToString("C0", CultureInfo.CreateSpecificCulture("it-IT"));

			return row;
		}

		class Holder : Java.Lang.Object
		{

			public TextView lblNomePremio { get; set; }
			public TextView lblValorePremio { get; set; }

			public void DisposeEx()
			{
				lblNomePremio = null;
				lblValorePremio = null;

				Dispose();
			}
		}
	}
}
