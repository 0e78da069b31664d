// Stand-in for Java.IO.File, FileOutputStream, RandomAccessFile and FileDescriptor (Mono.Android): on the real file system.
using System.IO;

namespace Java.IO
{
	/// <summary>
	/// Calls go straight to System.IO, so failures come as .NET IOException rather than
	/// Java.IO.IOException.
	/// </summary>
	public class File : Java.Lang.Object
	{
		public File(string pathname)
		{
			Path = pathname;
		}

		public string Path { get; }
		public string AbsolutePath => System.IO.Path.GetFullPath(Path);

		public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

		public bool Mkdirs()
		{
			if (Exists())
				return false;
			Directory.CreateDirectory(Path);
			return true;
		}
	}

	public class FileOutputStream : Java.Lang.Object
	{
		readonly FileStream stream;

		public FileOutputStream(File file)
		{
			stream = new FileStream(file.Path, FileMode.Create, FileAccess.Write);
		}

		public void Write(byte[] buffer) => stream.Write(buffer, 0, buffer.Length);
		public void Flush() => stream.Flush();
		public void Close() => stream.Dispose();
	}

	public class RandomAccessFile : Java.Lang.Object
	{
		readonly FileStream stream;

		public RandomAccessFile(File file, string mode)
		{
			stream = new FileStream(file.Path, mode == "r" ? FileMode.Open : FileMode.OpenOrCreate, mode == "r" ? FileAccess.Read : FileAccess.ReadWrite);
		}

		public long Length() => stream.Length;
		public void ReadFully(byte[] b) => stream.ReadExactly(b, 0, b.Length);
		public void Close() => stream.Dispose();
	}

	public class FileDescriptor : Java.Lang.Object
	{
	}
}
