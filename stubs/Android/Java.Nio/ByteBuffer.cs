// Stand-in for Java.Nio.Buffer and ByteBuffer (Mono.Android): a byte array with a position.
using System;

namespace Java.Nio
{
	public abstract class Buffer : Java.Lang.Object
	{
		internal byte[] array;
		internal int position;

		public Buffer Rewind()
		{
			position = 0;
			return this;
		}
	}

	public class ByteBuffer : Buffer
	{
		public static ByteBuffer Allocate(int capacity) => new ByteBuffer { array = new byte[capacity] };

		public static ByteBuffer Wrap(byte[] array) => new ByteBuffer { array = array };

		public ByteBuffer Get(byte[] dst)
		{
			// Too few bytes left throws ArgumentException here; Java throws
			// BufferUnderflowException.
			Array.Copy(array, position, dst, 0, dst.Length);
			position += dst.Length;
			return this;
		}
	}
}
