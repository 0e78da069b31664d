// Stand-in for Java.Lang.Object of Mono.Android: the base of every Java-peered type.
using System;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject, IDisposable
	{
		public Object() { }
		public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }

		public IntPtr Handle { get; protected set; }

		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
		protected virtual void Dispose(bool disposing) { }
	}
}

namespace Android.Runtime
{
	public interface IJavaObject { }
	public enum JniHandleOwnership { DoNotTransfer = 0 }
}
