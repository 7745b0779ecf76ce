/*
 * Holds the asset bundle settings, which are stored as JSON in streaming assets and read or
 * written through SecureFileHelper. LoadAsync reads and decodes the file and publishes the result
 * in the static Instance, which other code such as SystemLoad reads. Save serializes the current
 * object back to the same file, encrypted by default. JsonUtility reads and writes the serialized
 * private fields; the properties only expose them, and DownloadUrl and EnvFolder always resolve to
 * the live settings.
 */
using System;
using System.Collections;
using UnityEngine;
using System.IO;
using Allalor.Igloo.AssetBundle.Security;
using Newtonsoft.Json;

namespace Allalor.Igloo.AssetBundle
{
	[Serializable]
	public class AssetBundleConfig : IAssetBundleConfig
	{
		const string CONFIG_FILENAME = "AssetBundleConfig.json";

		/// <summary>
		/// Null until LoadAsync has completed; readers such as SystemLoad depend on it being set
		/// first.
		/// </summary>
		public static AssetBundleConfig Instance { get; private set; }
		public static string ConfigFilePath => Path.Combine(Util.GetStreamingAssetsPath(false), CONFIG_FILENAME);

		/// <summary>
		/// Key handed to SecureFileHelper by both LoadAsync and Save's encrypted path.
		/// </summary>
		public static readonly byte[] EncryptionKey = new byte[32];

		[SerializeField]
		private bool mUseDefaultChangeLog;

		[SerializeField]
		private string mDownloadUrlStaging;

		[SerializeField]
		private string mDownloadUrlLive;

		[SerializeField]
		private string mStagingFolder;

		[SerializeField]
		private string mLiveFolder;

		[SerializeField]
		private string mUploadAddress;

		[SerializeField]
		private bool mUseServer;

		[SerializeField]
		private bool mUseStreamingAssets;

		[SerializeField]
		private bool mUsePersistentData;

		[SerializeField]
		private string mAssetBundlesFolder;

		[SerializeField]
		private string mChangeLogFolder;

		[SerializeField]
		private string mManifestName;

		[SerializeField]
		private string mCurrentVersionFileName;

		[SerializeField]
		private string[] mVariants;

		[SerializeField]
		private EUnloadPolicy mUnloadPolicy;

		public AssetBundleConfig(bool useDefaultChangeLog, string downloadUrlStaging, string downloadUrlLive, string stagingFolder, string liveFolder, string uploadAddress, string assetBundlesFolder, string changeLogFolder, bool useServer, bool usePersistentData, bool useStreamingAssets, string manifestName, string currentVersionFileName, string[] variants, EUnloadPolicy unloadPolicy)
		{
			this.mUseDefaultChangeLog = useDefaultChangeLog;

			this.mDownloadUrlStaging = downloadUrlStaging;
			this.mDownloadUrlLive = downloadUrlLive;

			this.mStagingFolder = stagingFolder;
			this.mLiveFolder = liveFolder;

			this.mUploadAddress = uploadAddress;
			this.mAssetBundlesFolder = assetBundlesFolder;
			this.mChangeLogFolder = changeLogFolder;
			this.mUseServer = useServer;
			this.mUsePersistentData = usePersistentData;
			this.mUseStreamingAssets = useStreamingAssets;
			this.mManifestName = manifestName;
			this.mCurrentVersionFileName = currentVersionFileName;
			this.mUnloadPolicy = unloadPolicy;
			this.mVariants = variants;
		}

		public static IEnumerator LoadAsync()
		{
			var jsonContent = string.Empty;
			var url = ConfigFilePath;

			// Uses the same key and second argument as Save's encrypted branch.
			var secureFileHelper = new SecureFileHelper(EncryptionKey, 1);
			var wwwFile = new WwwFile(url);
			yield return wwwFile;
			if (wwwFile.Exists)
			{
				jsonContent = (secureFileHelper.ReadBytes(wwwFile.Content()));
			}
			wwwFile.Dispose();

			// JsonUtility fills only public and [SerializeField] fields, which is why the settings
			// live in the m-prefixed fields rather than in the properties.
			var config = JsonUtility.FromJson<AssetBundleConfig>(jsonContent);

			// Instance is assigned only at the end of the coroutine, so it is set only once the
			// caller has driven the enumerator to completion.
			Instance = config;
		}

		public void Save(bool aEncrypt = true)
		{
			try
			{
				var path = ConfigFilePath;

				// ToJson writes the serialized fields of this instance, so a value changed through
				// ChangeLogFolder's setter is saved.
				var jsonContent = JsonUtility.ToJson(this);

				// Encryption is the default; passing false writes readable JSON to the same path.
				if (aEncrypt)
				{
					var secureFileHelper = new SecureFileHelper(EncryptionKey, 1);
					secureFileHelper.WriteFile(path, new System.Text.UTF8Encoding().GetBytes(jsonContent));
				}
				else
				{
					File.WriteAllText(path, jsonContent);
				}

				Debug.Log("File saved");
			}
			catch (Exception e)
			{
				// Errors are only logged, so a failed save raises no exception for the caller.
				Debug.LogError($"Saving Error -> {e.Message}");
			}
		}

		public bool UseDefaultChangeLog => mUseDefaultChangeLog;
        public string DownloadUrlLive => mDownloadUrlLive;
        public string DownloadUrlStaging => mDownloadUrlStaging;
        public string StagingFolder => mStagingFolder;
        public string LiveFolder => mLiveFolder;

        /// <summary>
        /// JsonIgnore affects Newtonsoft serialization only, since JsonUtility never serializes
        /// properties; both of these resolve to the live URL and folder, never to the staging ones.
        /// </summary>
        [JsonIgnore]
        public string DownloadUrl => mDownloadUrlLive;
        [JsonIgnore]
		public string EnvFolder => mLiveFolder;

		public string UploadAddress => mUploadAddress;
		public string AssetBundlesFolder => mAssetBundlesFolder;
		public string ChangeLogFolder { get { return mChangeLogFolder; } set { mChangeLogFolder = value; } }
		public bool UseServer => mUseServer;
		public bool UsePersistentData => mUsePersistentData;
		public bool UseStreamingAssets => mUseStreamingAssets;
		public ILogger Logger => UnityEngine.Debug.logger;
		public string ManifestName => mManifestName;
		public string CurrentVersionFileName => mCurrentVersionFileName;
		/// <summary>
		/// Read from the running application, not from the file, so it describes the build that is
		/// executing.
		/// </summary>
		public RuntimePlatform Platform => Application.platform;
		public EUnloadPolicy UnloadPolicy => mUnloadPolicy;
		public string[] Variant => mVariants;
	}
}
