/*
 * Starts an asynchronous WebClient string download in the constructor and records the outcome from
 * its completion callback. MoveNext only reports whether that callback has run, so a coroutine
 * yielding this waits for it.
 */
using System;
using System.Net;
using Allalor.Igloo.AssetBundle.Actions;

namespace Allalor.Igloo.AssetBundle.Downloader
{
	/// <summary>
	/// Downloads a text file; a coroutine yields it until done, then reads Text or Error.
	/// </summary>
	internal sealed class TextDownload : DownloadAction
	{
		private WebClient webClient;

		public TextDownload(string sourceUrl)
		{
			Text = string.Empty;
			IsLoading = true;
			webClient = new WebClient();
			webClient.DownloadStringCompleted += OnDownloadStringCompleted;
			// If the URL fails to parse or the request cannot start, the action ends at once with
			// HasError and the exception's message.
			try
			{
				webClient.DownloadStringAsync(new Uri(sourceUrl));
			}
			catch (Exception e)
			{
				IsLoading = false;
				IsDone = true;
				HasError = true;
				Error = e.Message;
			}
		}

		public string Text { get; private set; }

		private void OnDownloadStringCompleted(object aSender, DownloadStringCompletedEventArgs aE)
		{
			// A cancelled or failed download leaves Text empty. IsDone is set in every case.
			if (aE.Cancelled)
			{
				HasError = true;
				Error = "Cancelled";
			}
			else if (aE.Error != null)
			{
				HasError = true;
				Error = aE.Error.Message;
			}
			else
			{
				Text = aE.Result;
			}
			IsLoading = false;
			IsDone = true;
		}

		public override bool MoveNext()
		{
			return IsDone == false;
		}

		public override void Dispose()
		{
			if (webClient != null)
			{
				webClient.Dispose();
				webClient = null;
			}
			base.Dispose();
		}
	}
}
