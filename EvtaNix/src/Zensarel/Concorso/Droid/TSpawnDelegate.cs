/*
 * Creates on-screen spawn objects for SpawnerManager and reports back when they finish.
 * CreateNewSpawn posts Run to the owner activity's UI thread as a FutureTask, blocks the calling
 * thread until Run has finished, and then returns the TaskCompletionSource's task. Run builds a
 * TSpawnObject at the given position and size, starts it at zero scale, adds its image to
 * ownerView and completes the task. When a spawn's fade-out ends, NewSpawn_OnFinish raises
 * OnRemoveSpawn and disposes the spawn. After DisposeEx drops the owner references, CreateNewSpawn
 * returns null.
 */
using System;
using System.Threading.Tasks;

using EvtaNix.Utils;
using Java.Util.Concurrent;
using Android.Widget;
using Android.App;
using Android.Util;
using Android.Views;
using Java.Lang;
using Android.Views.Animations;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    public class TSpawnDelegate : ISpawnDelegate
    {
        #region VARIABLES

        private PageControllerBase ownerController;
        private RelativeLayout ownerView;

        #endregion

        #region PROPERTIES

        public EventHandler<SpawnerManager.SpawnerManagerEventArgs> OnRemoveSpawn
        { get; set; }

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region CONSTRUCTORS

        public TSpawnDelegate(PageControllerBase ownerController, RelativeLayout ownerView)
        {
            this.ownerController = ownerController;
            this.ownerView = ownerView;
        }

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region GENERAL METHODS

        public void DisposeEx()
        {
            ownerController = null;
            ownerView = null;
        }

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region AUXILIARY METHODS

        public Task<ISpawnObject> CreateNewSpawn(TPoint position, float size)
        {
            // After DisposeEx this returns null instead of a task, so callers must check for null.
            if (ownerController == null)
                return null;

            bool succeeded = false;

            var tcs = new TaskCompletionSource<ISpawnObject>();

            // Run is wrapped as a Java callable so that a FutureTask can report when it has
            // finished.
            ICallable callable = Executors.Callable(new Runnable(() =>
                {
                    Run(tcs, position, size);
                }));

            FutureTask future = new FutureTask(callable);

            ownerController.RunOnUiThread(future);

            try
            {
                // Waits for Run on the UI thread. Run catches its own errors and puts them on the
                // task, so an exception here comes from the wait itself.
                future.Get();

                succeeded = true;
            }
            catch (System.Exception ex)
            {
                succeeded = false;
            }

            // On success the task is already complete, holding either the spawn or Run's
            // exception.
            if (succeeded)
                return tcs.Task;
            else
                return null;
        }

        public ISpawnObject Run(TaskCompletionSource<ISpawnObject> tcs, TPoint position, float size)
        {
            TSpawnObject spawn = null;

            try
            {
                spawn = new TSpawnObject(ownerController, ownerView);

                spawn.imageView.SetX(Convert.ToSingle(position.X));
                spawn.imageView.SetY(Convert.ToSingle(position.Y));

                // Size is used for both the width and the height, so the spawn is always square.
                ViewGroup.LayoutParams imageViewParams = new ViewGroup.LayoutParams(Convert.ToInt32(size), Convert.ToInt32(size));

                spawn.imageView.LayoutParameters = imageViewParams;

                // Starts invisible at zero scale; TSpawnObject.Start later grows it to full size.
                spawn.imageView.ScaleX = 0;
                spawn.imageView.ScaleY = 0;

                // Lets this delegate learn when the spawn's fade-out has ended.
                spawn.OnFinish += NewSpawn_OnFinish;

                ownerView.AddView(spawn.imageView);

                // The result is set only after the view has been added to the layout.
                tcs.SetResult(spawn);
            }
            catch (System.Exception ex)
            {
                spawn = null;
                tcs.TrySetException(ex);
            }

            return spawn;
        }

        #endregion

        //------------------------------------------------------------------------------------------------------------------------

        #region EVENT HANDLERS

        private void NewSpawn_OnFinish(object sender, EventArgs e)
        {
            // sender is the spawn that raised OnFinish.
            ISpawnObject spawn = sender as ISpawnObject;

            if (OnRemoveSpawn != null)
            {
                OnRemoveSpawn(this, new SpawnerManager.SpawnerManagerEventArgs() { spawnToRemove = spawn });
            }
            // The handler is removed before disposal, so the spawn no longer references this
            // delegate.
            spawn.OnFinish -= NewSpawn_OnFinish;

            spawn.DisposeEx();
        }

        #endregion
    }
}
