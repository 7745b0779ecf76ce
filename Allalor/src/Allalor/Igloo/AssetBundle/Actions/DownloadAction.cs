using System;
using System.Collections;

namespace Allalor.Igloo.AssetBundle.Actions
{
	/// <summary>
	/// A load or download stepped by MoveNext (by a coroutine yielding it, or by the system's
	/// operation engine) until it returns false. IsLoading while it runs, then IsDone, or HasError
	/// with its Error.
	/// </summary>
	public abstract class DownloadAction : IEnumerator, IDisposable
	{
		private bool disposed;

		public string Error { get; protected set; }
		public bool HasError { get; protected set; }
		public bool IsDone { get; protected set; }
		public bool IsLoading { get; protected set; }

		public object Current
		{
			get { return null; }
		}

		/// <summary>
		/// False once disposed; subclasses go on only while this is true.
		/// </summary>
		public virtual bool MoveNext()
		{
			return !disposed;
		}

		public void Reset()
		{
		}

		public virtual void Dispose()
		{
			disposed = true;
		}
	}
}
