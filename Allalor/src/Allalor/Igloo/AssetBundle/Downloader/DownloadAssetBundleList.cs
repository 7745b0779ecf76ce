/*
 * Downloads a queue of bundle files one at a time. Each MoveNext call does one of three things: it
 * starts the next BytesDownload, waits on the current one, or writes the finished bytes to disk
 * and clears them. So only one file is in flight at a time. State is carried between calls in
 * current and currentName. An empty list completes, without error, on the first call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Allalor.Igloo.AssetBundle.Actions;
using UnityEngine;

namespace Allalor.Igloo.AssetBundle.Downloader
{
	/// <summary>
	/// Downloads the listed bundle files of the latest version from the server into the bundle
	/// folder of persistent data, one after the other; the first failure stops it with HasError.
	/// onFileComplete runs after each file is written.
	/// </summary>
	internal sealed class DownloadAssetBundleList : DownloadAction
	{
		private readonly IAssetBundleConfig config;
		private readonly Queue<string> pending;
		private readonly Action onFileComplete;
		private BytesDownload current;
		private string currentName;

		public DownloadAssetBundleList(IAssetBundleConfig config, List<string> fileNames, Action onFileComplete)
		{
			this.config = config;
			this.onFileComplete = onFileComplete;
			// The queue is a copy, so later changes to fileNames do not affect this download.
			pending = new Queue<string>(fileNames);
			IsLoading = true;
		}

		public override bool MoveNext()
		{
			if (!base.MoveNext() || IsDone)
			{
				return false;
			}

			// With no download in flight, an empty queue ends the action as done. Otherwise the
			// next name is dequeued and its download started, and this call returns true without
			// checking it yet.
			if (current == null)
			{
				if (pending.Count == 0)
				{
					IsLoading = false;
					IsDone = true;
					return false;
				}
				currentName = pending.Dequeue();
				current = new BytesDownload(GetUrl(currentName));
				return true;
			}

			if (!current.IsDone)
			{
				return true;
			}

			// A failed file sets HasError alongside IsDone and puts the file name before the
			// error. The names still queued are never downloaded.
			if (current.HasError)
			{
				HasError = true;
				Error = currentName + ": " + current.Error;
				IsLoading = false;
				IsDone = true;
				current.Dispose();
				current = null;
				return false;
			}

			// The folder is created before each write, so the first file works even when the
			// bundle folder does not exist yet. A file of the same name is overwritten.
			string folder = Path.Combine(Application.persistentDataPath, config.AssetBundlesFolder);
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, currentName), current.Result);
			current.Dispose();
			current = null;
			if (onFileComplete != null)
			{
				onFileComplete();
			}
			// Returning true lets the next call start the following file or finish.
			return true;
		}

		private string GetUrl(string fileName)
		{
			// The URL is the download URL, then "v" with the latest bundle version joined directly
			// to the bundles folder, then the env folder, the platform and the file name. For
			// example, version 12 with folder "/AB" gives "v12/AB". CombinePath skips empty parts.
			string platform = PlatformUtil.GetPlatformForAssetBundles(config.Platform);
			return Util.CombinePath(AssetBundleConfig.Instance.DownloadUrl,
			                        "v" + TemplateConfig.VersionsConfig().LatestAssetBundleVersion + config.AssetBundlesFolder,
			                        AssetBundleConfig.Instance.EnvFolder,
			                        platform,
			                        fileName);
		}

		public override void Dispose()
		{
			if (current != null)
			{
				current.Dispose();
				current = null;
			}
			base.Dispose();
		}
	}
}
