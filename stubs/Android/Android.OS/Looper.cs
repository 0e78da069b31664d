// Stand-in for Android.OS.Looper and Handler (Mono.Android): one UI thread that runs posted work in time order, with a SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
	public sealed class Looper : Java.Lang.Object
	{
		static Looper main;
		static readonly Stopwatch clock = Stopwatch.StartNew();
		readonly List<(long Due, long Seq, Action Work)> queue = new List<(long, long, Action)>();
		readonly Thread thread;
		long seq;
		bool busy = true;

		Looper()
		{
			// The main looper runs on a background thread started here, unlike Android, where it
			// is the process's main thread.
			thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			thread.Start();
		}

		public static Looper MainLooper
		{
			get
			{
				lock (clock)
					return main ??= new Looper();
			}
		}

		internal static long Now => clock.ElapsedMilliseconds;

		internal bool IsCurrentThread => Thread.CurrentThread == thread;

		internal void Post(Action work, long delayMillis)
		{
			lock (queue)
			{
				var item = (Now + Math.Max(0, delayMillis), seq++, work);
				int i = queue.Count;
				while (i > 0 && queue[i - 1].Due > item.Item1)
					i--;
				queue.Insert(i, item);
				Monitor.PulseAll(queue);
			}
		}

		/// <summary>Blocks (off the UI thread) until no work is running or due now.</summary>
		internal void WaitIdle()
		{
			lock (queue)
				while (busy || (queue.Count > 0 && queue[0].Due <= Now))
					Monitor.Wait(queue, 20);
		}

		void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new LooperContext(this));
			while (true)
			{
				Action work;
				lock (queue)
				{
					while (queue.Count == 0 || queue[0].Due > Now)
					{
						busy = false;
						Monitor.PulseAll(queue);
						Monitor.Wait(queue, queue.Count == 0 ? 1000 : (int)Math.Max(1, queue[0].Due - Now));
					}
					busy = true;
					work = queue[0].Work;
					queue.RemoveAt(0);
				}
				try
				{
					work();
				}
				catch (Exception e)
				{
					AndroidHost.UncaughtException(e);
				}
			}
		}

		sealed class LooperContext : SynchronizationContext
		{
			readonly Looper looper;

			public LooperContext(Looper looper) { this.looper = looper; }

			public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state), 0);
		}
	}

	public static class SystemClock
	{
		/// <summary>
		/// Counts from the first use of Looper's clock, not from boot as on a device.
		/// </summary>
		public static long UptimeMillis() => Looper.Now;
	}

	public class Handler : Java.Lang.Object
	{
		public Handler(Looper looper) { Looper = looper; }

		public Looper Looper { get; }

		/// <summary>
		/// Always returns true because this looper never quits, while Android returns false when
		/// the looper is exiting.
		/// </summary>
		public bool Post(Action action) { Looper.Post(action, 0); return true; }

		public bool PostDelayed(Action action, long delayMillis) { Looper.Post(action, delayMillis); return true; }
	}

	public abstract class CountDownTimer : Java.Lang.Object
	{
		readonly long millisInFuture, interval;
		int generation;

		protected CountDownTimer(long millisInFuture, long countDownInterval)
		{
			this.millisInFuture = millisInFuture;
			interval = countDownInterval;
		}

		public abstract void OnFinish();
		public abstract void OnTick(long millisUntilFinished);

		public void Cancel() => Interlocked.Increment(ref generation);

		public CountDownTimer Start()
		{
			int gen = Interlocked.Increment(ref generation);
			long stop = Looper.Now + millisInFuture;
			void Step()
			{
				if (gen != generation)
					return;
				long left = stop - Looper.Now;
				if (left <= 0)
				{
					OnFinish();
					return;
				}
				long delay = left;
				if (left >= interval)
				{
					OnTick(left);
					if (gen != generation)
						return;
					delay = Math.Min(interval, left);
				}
				Looper.MainLooper.Post(Step, delay);
			}
			Looper.MainLooper.Post(Step, 0);
			return this;
		}
	}
}
