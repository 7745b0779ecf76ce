using System;
using System.IO;
using UnityEngine;

namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// Reads a file that may sit inside the application package, through WWW; a plain path is read
	/// as a file:// URL. Yield it, then test Exists before reading Content.
	/// </summary>
	public sealed class WwwFile : CustomYieldInstruction, IDisposable
	{
		private WWW webRequest;

		public WwwFile(string url)
		{
			webRequest = new WWW(url.Contains("://") ? url : "file://" + Path.GetFullPath(url));
		}

		public override bool keepWaiting
		{
			get { return webRequest != null && !webRequest.isDone; }
		}

		public bool Exists
		{
			get { return webRequest != null && webRequest.isDone && string.IsNullOrEmpty(webRequest.error); }
		}

		public byte[] Content()
		{
			return webRequest.bytes;
		}

		public void Dispose()
		{
			if (webRequest != null)
			{
				webRequest.Dispose();
				webRequest = null;
			}
		}
	}
}
