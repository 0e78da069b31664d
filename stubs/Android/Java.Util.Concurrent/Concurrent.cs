// Stand-in for Java.Util.Concurrent (Mono.Android): ICallable, Executors.Callable and a FutureTask whose Get blocks until it ran.
using System.Threading;
using Java.Lang;

namespace Java.Util.Concurrent
{
	/// <summary>
	/// FutureTask runs its callable at most once; Get waits with no timeout and wraps what Call
	/// threw in ExecutionException.
	/// </summary>
	public interface ICallable
	{
		Object Call();
	}

	public static class Executors
	{
		public static ICallable Callable(IRunnable task) => new RunnableCallable(task);

		sealed class RunnableCallable : Object, ICallable
		{
			readonly IRunnable task;

			public RunnableCallable(IRunnable task) { this.task = task; }

			public Object Call() { task.Run(); return null; }
		}
	}

	public class ExecutionException : Exception
	{
		public ExecutionException(System.Exception cause) : base(cause.Message, cause) { }
	}

	public class FutureTask : Object, IRunnable
	{
		readonly ICallable callable;
		readonly ManualResetEventSlim done = new ManualResetEventSlim();
		Object result;
		System.Exception error;

		public FutureTask(ICallable callable) { this.callable = callable; }

		public void Run()
		{
			if (done.IsSet)
				return;
			try
			{
				result = callable.Call();
			}
			catch (System.Exception e)
			{
				error = e;
			}
			done.Set();
		}

		public Object Get()
		{
			done.Wait();
			if (error != null)
				throw new ExecutionException(error);
			return result;
		}
	}
}
