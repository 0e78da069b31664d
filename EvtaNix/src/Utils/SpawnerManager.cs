/*
 * Keeps a bounded, randomly timed population of spawned objects inside a viewport. Spawn stores
 * the viewport, the maximum count and the size range, then starts a timer whose callback
 * CheckStatus runs on a thread-pool thread. While fewer than maxSpawns objects exist, each tick
 * resets the timer to a random interval and has the ISpawnDelegate create one object at a random
 * position and size, which is added and started. RemoveSpawn and DisposeEx take objects out and
 * dispose them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin;
using System.Threading.Tasks;


namespace EvtaNix.Utils
{
    public class SpawnerManager
    {

        public class SpawnerManagerEventArgs : EventArgs {
            
            public ISpawnObject spawnToRemove
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Holds the timer so StopTimeoutTimer can null it; CheckStatus reads the field rather than
        /// its state argument.
        /// </summary>
        class TimerState
        {
            public Timer timeoutTimer;
        }

        TimerState spawnTimer;

        List<ISpawnObject> spawnList;
        int maxSpawns;
        ISpawnDelegate spawnDelegate;
        /// <summary>
        /// Static, so one lock is shared by every SpawnerManager instance.
        /// </summary>
        static object locker = new object();
        TRect viewport;
        TRange spawnSizeRange;

        public SpawnerManager(ISpawnDelegate spawnDelegate)
        {
            spawnList = new List<ISpawnObject>();
            this.spawnDelegate = spawnDelegate;
            spawnTimer = new TimerState();
        }

        public void DisposeEx()
        {
            StopTimeoutTimer();
            for (int i = 0; i < spawnList.Count; i++)
            {
                spawnList[i].DisposeEx();
                spawnList[i] = null;
            }
            spawnList.Clear();
            spawnList = null;
            spawnDelegate = null;
        }

        public void Spawn(TRect viewport, int maxSpawns, TRange spawnSizeRange)
        {
            this.maxSpawns = maxSpawns;
            this.viewport = viewport;
            this.spawnSizeRange = spawnSizeRange;


            StartSpawnTimer();
        }

        public void Stop()
        {

        }

        void StartSpawnTimer()
        {
            // Fires at once, then every second until CheckStatus changes the interval.
            spawnTimer.timeoutTimer = new Timer(CheckStatus, spawnTimer, 0, 1000);
        }

        public void StopTimeoutTimer()
        {
            try
            {
                if (spawnTimer != null && spawnTimer.timeoutTimer != null)
                {
                    spawnTimer.timeoutTimer.Dispose();
                    spawnTimer.timeoutTimer = null;
                }
                // With spawnTimer null, a CheckStatus call already queued returns at its first
                // check.
                spawnTimer = null;
            }
            catch (System.Exception e)
            {
                Xamarin.Insights.Report(e);
            }
        }

        private void CheckStatus(Object state)
        {
            try
            {
                if (spawnTimer == null || spawnTimer.timeoutTimer == null)
                {
                    return;
                }
                // At the cap the timer keeps firing at its last interval but creates nothing until
                // a slot frees up.
                if (spawnList.Count < maxSpawns)
                {

                    Random rnd = new Random();
                    // Convert.ToInt32 rounds, so the delay ranges 0 to 500 ms; it becomes both due
                    // time and period.
                    var delay = Convert.ToInt32((rnd.NextDouble() * 500));

                    spawnTimer.timeoutTimer.Change(delay, delay);

                    // CreateNewSpawn is async void, so the lock covers only its part before the
                    // first await; the delegate call and the list add run outside it.
                    lock (locker)
                    {
                        CreateNewSpawn();
                    }
                }
            }
            catch (Exception e)
            {
                Insights.Report(e);
            }
        }

        async void CreateNewSpawn() {
            if (spawnDelegate == null)
            {
                return;
            }
            try
            {
                Random rnd = new Random();

                TPoint rndPos = new TPoint();
                rndPos.X = viewport.Width * rnd.NextDouble();
                rndPos.Y = viewport.Height * rnd.NextDouble();

                // Linear pick within the range: Min 20, Max 60 and a draw of 0.25 give 20 + 40 ×
                // 0.25 = 30.
                float rndSize = Convert.ToSingle(spawnSizeRange.Min + (spawnSizeRange.Max - spawnSizeRange.Min) * rnd.NextDouble());

                ISpawnObject spawn = await GetNewSpawn(rndPos, rndSize);
                // Disposed meanwhile: the new spawn is released instead of started.
                if (spawn != null && spawnList == null)
                    spawn.DisposeEx();
                else if (spawn != null)
                {
                    spawnList.Add(spawn);
                    spawn.Start();
                }
            }
            catch (Exception e)
            {
                Insights.Report(e);
            }
        }
        public async Task<ISpawnObject> GetNewSpawn(TPoint rndPos, float rndSize)
        {
            ISpawnObject ret;
            // A delegate that throws is reported and yields null, which CreateNewSpawn skips.
            try {
                ret = await spawnDelegate.CreateNewSpawn(rndPos, rndSize);
            }
            catch (Exception ee) {
                Insights.Report(ee);
                ret = null;
            }
            return ret;
        }

        public void RemoveSpawn(ISpawnObject spawnObject)
        {
            // Objects not in the list, including ones already removed, are ignored, so each is
            // disposed once here.
            if (spawnList.IndexOf(spawnObject) == -1)
            {
                return;
            }
            spawnList.Remove(spawnObject);
            spawnObject.DisposeEx();
        }
    }

    public interface ISpawnDelegate
    {
        Task<ISpawnObject> CreateNewSpawn(TPoint position, float size);

        EventHandler<SpawnerManager.SpawnerManagerEventArgs> OnRemoveSpawn
        {
            get;
            set;
        }
    }

    public interface ISpawnObject
    {
        void Start();

        void DisposeEx();

        EventHandler OnFinish
        {
            get; set;
        }
    }
}
