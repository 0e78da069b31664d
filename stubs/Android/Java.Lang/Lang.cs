// Stand-in for Java.Lang (Mono.Android): Runnable, IRunnable, ICharSequence, Throwable and Exception.
using System;

namespace Java.Lang
{
	/// <summary>
	/// ICharSequence declares no members here, unlike Java's Length, CharAt and SubSequence.
	/// </summary>
	public interface IRunnable
	{
		void Run();
	}

	public class Runnable : Object, IRunnable
	{
		readonly Action handler;

		public Runnable(Action handler) { this.handler = handler; }

		public virtual void Run() { handler?.Invoke(); }
	}

	public interface ICharSequence
	{
	}

	public class Throwable : System.Exception
	{
		public Throwable(string message) : base(message) { }
		public Throwable(string message, System.Exception cause) : base(message, cause) { }
	}

	public class Exception : Throwable
	{
		public Exception(string message) : base(message) { }
		public Exception(string message, System.Exception cause) : base(message, cause) { }
	}
}
