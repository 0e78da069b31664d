/*
 * Lists the entries of ConcorsoApp.concorsoManager.curScontrino whose vincita flag is set, using
 * the load cycle of BaseListFragment. CreateList filters giocate into PremiList, SetList wraps it
 * in a PremiListAdapter together with premiValidati, and a row click raises OnSelectItem carrying
 * that row's InfoEstrazione.
 */
using System;
using System.Collections.Generic;
using Android.Views;

using EvtaNix.bl;
using EvtaNix.Libs.Shared;


namespace EvtaNix.Zensarel.Concorso.Droid
{
    public class PremiListFragment : BaseListFragment
    {
        public EventHandler<PremioListEventArgs> OnSelectItem { get; set; }
        public PremiListAdapter adapter { get; private set; }
        public List<InfoEstrazione> PremiList {get;set;}

        public PremiListFragment()
            :base()
        {
        }

        public override bool CreateList()
        {
            // Returning false when there is no receipt or no giocate leaves the progress panel
            // shown and SetList uncalled.
            TScontrino scontrino = ConcorsoApp.concorsoManager.curScontrino;
            if ((scontrino == null) || (scontrino.giocate == null))
            {
                return false;
            }

            PremiList = new List<InfoEstrazione>();
            // Order is kept: giocate with vincita flags false, true, true put items 1 and 2 into
            // PremiList in that order.
            for (int i = 0; i < scontrino.giocate.Count; i++ )
            {
                if (scontrino.giocate[i].vincita)
                {
                    PremiList.Add(scontrino.giocate[i]);
                }
            }

            return true;
        }

        public override void DisposeEx()
        {
            if (adapter != null)
            {
                adapter.DisposeEx();
                adapter = null;
            }
            if (PremiList != null)
            {
                PremiList.Clear();
            }
            PremiList = null;

            base.DisposeEx();
        }

        public override void SetList()
        {
            adapter = new PremiListAdapter(OwnerActivity, this, PremiList, ConcorsoApp.concorsoManager.curScontrino.premiValidati);
            ListAdapter = adapter;
            // Converts 4 density-independent units to pixels, e.g. density 2.0 gives 8 pixels.
            ListView.DividerHeight = (Convert.ToInt32(4 * Activity.Application.Resources.DisplayMetrics.Density));

            base.SetList();
        }

        public override void ShowDetails(int position)
        {
            // The position comes from the clicked row, so it indexes into the adapter built in
            // SetList.
            InfoEstrazione infoEstrazione = adapter.GetItem(position);
            if (OnSelectItem != null)
            {
                OnSelectItem(this, new PremioListEventArgs() { infoEstrazione = infoEstrazione});
            }
        }

        public class PremioListEventArgs : EventArgs
        {
            public PremioListEventArgs() { }
            public InfoEstrazione infoEstrazione { get; set; }
        }
    }
}
