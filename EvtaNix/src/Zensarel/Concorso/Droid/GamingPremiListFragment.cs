/*
 * Lists prizes won. The name and value arrays arrive either through NewInstance arguments or from
 * a saved state. CreateList pairs them by index into items, and SetList binds those items to a
 * GamingPremiListAdapter with transparent 4-pixel gaps between rows.
 */
using System.Collections.Generic;

using Android.OS;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class GamingPremiItem
	{

		public GamingPremiItem()
		{
		}

		public string nomePremio { get; set; }
		public int valorePremio { get; set; }

	}

	public class GamingPremiListFragment : BaseListFragment
	{
		string[] nomePremi;
		int[] valorePremi;

		public GamingPremiListAdapter adapter { get; private set; }
		public List<GamingPremiItem> PremiList { get; set; }

		public static GamingPremiListFragment NewInstance(string[] nomePremi, int[] valorePremi)
		{
			GamingPremiListFragment fragment = new GamingPremiListFragment { Arguments = new Bundle() };
			fragment.Arguments.PutStringArray("nomePremi", nomePremi);
			fragment.Arguments.PutIntArray("valorePremi", valorePremi);

			return fragment;
		}

		/// <summary>
		/// Saved state takes precedence over Arguments. With neither, both arrays stay null and
		/// CreateList returns false with an empty list.
		/// </summary>
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			//Leggi salviataggio se presente
			if (savedInstanceState != null)
			{
				//Devo ripristinare ogni volta: solo stato
				nomePremi = savedInstanceState.GetStringArray("nomePremi");
				valorePremi = savedInstanceState.GetIntArray("valorePremi");

			}
			else if (Arguments != null)
			{
				nomePremi = Arguments.GetStringArray("nomePremi");
				valorePremi = Arguments.GetIntArray("valorePremi");

			}

		}

		public override bool CreateList()
		{
			//Crea lista dalla giocate
			PremiList = new List<GamingPremiItem>();

			if (nomePremi == null)
				return false;

			// Names and values are paired by index, so valorePremi must have at least as many
			// entries as nomePremi.
			for (int i = 0; i < nomePremi.Length; i++)
			{
				GamingPremiItem item = new GamingPremiItem();

				item.nomePremio = nomePremi[i];
				item.valorePremio = valorePremi[i];

				PremiList.Add(item);
			}

			return true;
		}

		public override void SetList()
		{
			adapter = new GamingPremiListAdapter(OwnerActivity, PremiList);
			ListAdapter = adapter;

			// A transparent divider 4 pixels high leaves plain gaps between rows instead of drawn
			// lines.
			var divider = new ColorDrawable(Color.Transparent);
			ListView.Divider = divider;
			ListView.DividerHeight = 4; // set height


			base.SetList();
		}
	}
}
