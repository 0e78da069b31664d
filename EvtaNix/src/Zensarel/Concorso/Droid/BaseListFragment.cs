/*
 * Runs a list fragment that shows a progress panel while its data is built and then swaps in the
 * list container. Update cancels any pending InitTask, hides the list and starts a new InitTask,
 * which calls the subclass's CreateList under a lock and, when that returns true, posts SetList to
 * the owning activity's UI thread. SetList reveals the list, releases the task and reapplies any
 * ListView scroll state that OnSaveInstanceState wrote and OnCreate read back. Row clicks record
 * Selected and LastSelected and forward to ShowDetails, which subclasses override.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;

using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;

using EvtaNix.Libs.Shared;
using EvtaNix.Utils;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    public class BaseListFragment : Android.Support.V4.App.ListFragment
    {
        /// <summary>
        /// Bundle keys: OnSaveInstanceState writes under them and OnCreate reads them back, so both
        /// sides must use the same strings.
        /// </summary>
        static readonly string LIST_STATE = "listState";
        static readonly string REMOVING_STATE = "RemovingState";

        /// <summary>
        /// Row position of the checked item, with -1 meaning no selection; LastSelected holds the
        /// previous value so a cancelled edit can revert to it.
        /// </summary>
        public int Selected { get; set; }
        public int LastSelected { get; set; }
        public bool RemovingState { get; set; }

        protected PageControllerBase OwnerActivity;
        InitTask initTask;
        protected Android.Widget.FrameLayout listContainer;
        protected Android.Widget.LinearLayout progressContainer;
        protected Android.Widget.ListView ownerListView;
        /// <summary>
        /// False from OnCreate until OnSaveInstanceState sets it; while false, every OnResume
        /// reloads the list, and afterwards a reload happens only if an InitTask is still
        /// outstanding.
        /// </summary>
        protected bool Resumed;

        /// <summary>
        /// ListView state taken from the saved bundle or the last save; SetList applies it once and
        /// clears it, so later reloads do not jump back to the old scroll position.
        /// </summary>
        protected IParcelable mListState = null;

        public BaseListFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                RetainInstance = false;
            }
            catch (Exception)
            {
                RetainInstance = false;
            }

            // -1 marks "nothing selected", the value SelectItemList and EditFragmentCloseEvent
            // test for.
            LastSelected = -1;
            Selected = -1;
            Resumed = false;

            if (savedInstanceState != null)
            {
                RemovingState = savedInstanceState.GetBoolean(REMOVING_STATE);
                mListState = savedInstanceState.GetParcelable(LIST_STATE) as IParcelable;
            }
            else
            {
                RemovingState = false;
                mListState = null;
            }
        }

        /// <summary>
        /// Subclasses override this to release their own data and then call this base version.
        /// </summary>
        public virtual void DisposeEx()
        {
            OwnerActivity = null;
            progressContainer = null;
            ownerListView = null;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            Resumed = true;
            outState.PutBoolean(REMOVING_STATE, RemovingState);
            // ListView can still be null if the view was never created, in which case only the
            // removing flag is saved.
            if (ListView != null)
            {
                mListState = ListView.OnSaveInstanceState();
                outState.PutParcelable(LIST_STATE, mListState);
            }
            base.OnSaveInstanceState(outState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout must contain list_container_id, progress_container_id and the Android
            // list id, all looked up in OnViewCreated.
            return inflater.Inflate(Resource.Layout.pager_list_fragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            listContainer = view.FindViewById<FrameLayout>(Resource.Id.list_container_id);
            progressContainer = view.FindViewById<LinearLayout>(Resource.Id.progress_container_id);
            ownerListView = view.FindViewById<ListView>(Android.Resource.Id.List);

            // The fragment starts in the loading state; SetList later flips the two containers.
            listContainer.Visibility = ViewStates.Gone;
            progressContainer.Visibility = ViewStates.Visible;

            base.OnViewCreated(view, savedInstanceState);
        }

        void GlobalLayout(object sender, EventArgs e)
        {
            ownerListView.ViewTreeObserver.GlobalLayout -= GlobalLayout;
            // The handler removes itself first so it runs once per subscription, then applies the
            // same reload rule as OnResume.
            if (!Resumed || initTask != null)
            {
                Update();
            }
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Null when the hosting activity is not a PageControllerBase; InitTask.OnPostExecute
            // dereferences this to reach the UI thread.
            OwnerActivity = Activity as PageControllerBase;

            ListView.ChoiceMode = ChoiceMode.Single;
            ListView.Clickable = true;
            ListView.ItemsCanFocus = false;
            ListView.DescendantFocusability = DescendantFocusability.BeforeDescendants;
            ListView.SetSelector(Resource.Drawable.selector_concorso);
            ListView.Divider = new ColorDrawable(ColorsManager.BluScuroScuro().ToColor());
            // Four raw pixels here; PremiListFragment resets this to a density-scaled value in its
            // SetList.
            ListView.DividerHeight = 4;
        }

        public override void OnResume()
        {
            base.OnResume();
            if (!Resumed || initTask != null)
            {
                Update();
            }
        }

        public override void OnPause()
        {
            // The task is flagged but left assigned, so initTask != null makes the next OnResume
            // call Update again.
            if (initTask != null)
            {
                initTask.Cancel(true);
            }

            base.OnPause();
        }

        public void Update()
        {
            if (initTask != null && !initTask.IsCancelled)
            {
                initTask.Cancel(true);
            }

            listContainer.Visibility = ViewStates.Gone;
            progressContainer.Visibility = ViewStates.Visible;

            // Execute runs RunInBackground on the calling thread, so CreateList has finished
            // before this returns; only SetList is posted to the UI thread.
            CreateAdapter();
        }

        private void CreateAdapter()
        {
            initTask = new InitTask(this);
            initTask.Execute(new string[] { });
        }

        /// <summary>
        /// Subclasses fill their data here; returning false skips SetList, leaving the progress
        /// panel visible.
        /// </summary>
        public virtual bool CreateList()
        {
            return true;
        }

        public virtual void SetList()
        {
            try
            {
                listContainer.Visibility = ViewStates.Visible;
                progressContainer.Visibility = ViewStates.Gone;
                // SetList releases the task's owner reference; clearing initTask marks the load as
                // finished for OnResume and GlobalLayout.
                initTask.DisposeEx();
                initTask = null;

                if (mListState != null)
                {
                    ownerListView.OnRestoreInstanceState(mListState);
                    mListState = null;
                }

            }
            catch (Exception ex)
            {
                // Any failure is reported and swallowed, so the containers may be left half
                // switched.
                Xamarin.Insights.Report(ex);
            }
        }

        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            // Saving the old position first lets EditFragmentCloseEvent restore it. Example:
            // Selected 2, click row 5 gives LastSelected 2 and Selected 5.
            LastSelected = Selected;
            Selected = position;

            ListView.SetItemChecked(position, true);

            ShowDetails(position);
        }

        public virtual void ShowDetails(int position)
        {
            //do nothing in this class
        }

        /// <summary>
        /// Maps an item ID to a row via GetItemPositionByID, which returns -1 in this base class;
        /// Selected is only taken over when nothing was selected yet.
        /// </summary>
        public void SelectItemList(int selectedID)
        {
            int position = GetItemPositionByID(selectedID);
            ListView.SetItemChecked(position, true);
            if (Selected == -1)
            {
                Selected = position;
            }
        }

        /// <summary>
        /// closed true re-shows the details of the current row; false reverts both Selected and the
        /// checked row to LastSelected, e.g. from 5 back to 2.
        /// </summary>
        public void EditFragmentCloseEvent(bool closed)
        {
            if (closed)
            {
                if (Selected != -1)
                {
                    ShowDetails(Selected);
                }
            }
            else
            {
                Selected = LastSelected;
                ListView.SetItemChecked(LastSelected, true);
            }
        }

        protected virtual int GetItemPositionByID(int ID) { return -1; }

        /// <summary>
        /// A load job whose IsCancelled flag is only checked before CreateList runs, not while it
        /// runs.
        /// </summary>
        protected class InitTask
        {
            public bool IsCancelled;
            private BaseListFragment owner;
            private static object locker;

            public InitTask(BaseListFragment owner) { this.owner = owner; locker = new object(); }

            public void DisposeEx()
            {
                owner = null;
            }

            public void Execute(string[] args = null)
            {
                // The result of RunInBackground decides whether SetList is posted.
                OnPostExecute(RunInBackground(args));
            }

            public void Cancel(bool cancelled) { IsCancelled = true; }

            protected void OnPostExecute(bool result)
            {
                if (result)
                {
                    // SetList runs on the UI thread because it changes view visibility and the
                    // adapter.
                    owner.OwnerActivity.RunOnUiThread(() =>
                    {
                        try
                        {
                            owner.SetList();
                        }
                        catch (Exception ex)
                        {
                            Xamarin.Insights.Report(ex);
                        }
                    });
                }
            }

            protected bool RunInBackground(string[] args)
            {
                // A cancelled task returns false here, so OnPostExecute posts nothing.
                if (IsCancelled) { return false; }

                try
                {
                    lock (locker)
                    {
                        return owner.CreateList();
                    }
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    return false;
                }
            }
        }
    }
}
