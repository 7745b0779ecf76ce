/*
 * Downloads a URL's bytes with WebClient, starting in the constructor and marking the action done
 * from the completion callback. MoveNext reports the download as pending until that callback has
 * run.
 */
using System;
using System.Net;
using Allalor.Igloo.AssetBundle.Actions;

namespace Allalor.Igloo.AssetBundle.Downloader
{
	internal sealed class BytesDownload : DownloadAction
	{
		public BytesDownload(string sourceUrl)
		{
			webClient = new WebClient();
			webClient.DownloadDataCompleted += RequestOnDownloadBytesCompleted;
			webClient.DownloadDataAsync(new Uri(sourceUrl));

			IsLoading = true;
			// Result stays an empty array when the download is cancelled or fails.
			Result = new byte[0];
		}

		public byte[] Result { get; private set; }

		private void RequestOnDownloadBytesCompleted(object aSender, DownloadDataCompletedEventArgs aE)
		{
			IsLoading = false;
			IsDone = true;

			if (aE.Cancelled)
			{
				HasError = true;
				Error = "Cancelled";
			}
			else if (aE.Error != null)
			{
				HasError = true;
				Error = aE.Error.ToString();
			}
			else
			{
				// The payload is copied into a new array owned by this action.
				Result = new byte[aE.Result.Length];
				Array.Copy(aE.Result, Result, aE.Result.Length);
			}
		}

		public override bool MoveNext()
		{
			// Does not call base.MoveNext; only the completion callback ends the download.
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

		private WebClient webClient;
	}
}
