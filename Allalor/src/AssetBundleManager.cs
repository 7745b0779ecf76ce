/*
 * Sets up asset bundles, updates them from a server, and then passes every loading call on to an
 * IAssetBundleSystem. LoadConfig loads the config, then creates and initializes the system.
 * UpdateBundles runs UpdateAssetBundles when the config allows it. That coroutine gets the master
 * version through ProcessMasterVersion, downloads the changelog for the local version, deletes
 * outdated bundle files, downloads new ones and writes the resulting version to a local file.
 * These coroutines share m_UpdateError, which HasUpdateError exposes. The load and preload methods
 * use m_System, so LoadConfig must finish first; WaitInitComplete lets callers wait for that.
 */
using Allalor.Igloo.AssetBundle;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Allalor.Igloo.AssetBundle.Downloader;
using Allalor.Igloo.AssetBundle.Actions;

public class AssetBundleManager : AbstractManager
{
    public AssetBundlesManifest m_AssetBundleManifest;

    /// <summary>
    /// Null until LoadConfig builds it; the forwarding methods below use it without a null check.
    /// </summary>
    private IAssetBundleSystem m_System;
    /// <summary>
    /// Server version parsed by ProcessMasterVersion; stays 0 until a parse succeeds.
    /// </summary>
    private int m_MasterVersion = 0;
    /// <summary>
    /// Set by any failed update step and cleared at the start of each UpdateAssetBundles run.
    /// </summary>
    private bool m_UpdateError = false;

    public bool HasUpdateError { get { return m_UpdateError; } }

    /// <summary>
    /// Publishes this instance as Manager.AssetBundleManager, then reports that registration has
    /// ended.
    /// </summary>
    public override void Register()
    {
        Manager.AssetBundleManager = this;

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "AssetBundleManager");
    }

    public override IEnumerator Init()
    {
        // The ready report below is sent only after the base initialization finishes.
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "AssetBundleManager");
    }

    public IEnumerator LoadConfig()
    {
        // The config must finish loading before AssetBundleConfig.Instance is read on the next
        // line.
        yield return AssetBundleConfig.LoadAsync();

        var config = AssetBundleConfig.Instance;
        if (config == null)
        {
            Debug.LogError(string.Format("No asset bundle config '{0}' found. Cannot complete initialization", typeof(IAssetBundleConfig)));
            // Disabling the component stops Unity's Update calls; m_System stays null, so
            // WaitInitComplete keeps yielding.
            this.enabled = false;
            yield break;
        }

        m_System = new Allalor.Igloo.AssetBundle.AssetBundleSystem(config);
        // Runs as a child coroutine, so LoadConfig ends only after the system has initialized.
        yield return StartCoroutine(m_System.Initialize());
    }

    public IEnumerator UpdateBundles()
    {
        var config = AssetBundleConfig.Instance;
        // Runs only when UseServer, UsePersistentData and UseDefaultChangeLog are all true.
        if(config != null && config.UseServer && config.UsePersistentData && config.UseDefaultChangeLog)
        {
            yield return StartCoroutine(UpdateAssetBundles(config));
            if (!m_UpdateError)
            {
                // Ticks the system once right after a successful update, on top of the per-frame
                // ticks in Update.
                m_System.Update();
            }
        }
    }

    void Update()
    {
        if (m_System != null)
        {
            m_System.Update();
        }
    }

    /// <summary>
    /// The path is persistentDataPath / AssetBundlesFolder / CurrentVersionFileName.
    /// </summary>
    string GetLocalVersionPath(IAssetBundleConfig config)
    {
        var localVersionPath = Allalor.Igloo.AssetBundle.Util.CombinePath(
                                        Application.persistentDataPath,
                                        config.AssetBundlesFolder,
                                        config.CurrentVersionFileName);

        return localVersionPath;
    }

    /// <summary>
    /// Returns 0 when there is no config, no file, or text that is not an integer, because TryParse
    /// writes 0 when it fails.
    /// </summary>
    public int GetLocalVersion()
    {
        int localVersion = 0;

        var config = AssetBundleConfig.Instance;

        if (config != null)
        {
            string localVersionPath = GetLocalVersionPath(config);

            FileInfo f = new FileInfo(localVersionPath);
            
            if (f.Exists)
            {
                StreamReader reader = f.OpenText();
                int.TryParse(reader.ReadToEnd(), out localVersion);
                reader.Close();
            }
        }
        return localVersion;
    }

    void AddUpdateSteps(int aNbSteps)
    {
        Manager.CDCore.BroadcastReport(CDDispatchId.BUNDLE_ADD_STEPS, aNbSteps);
    }

    void FinishUpdateStep()
    {
        Manager.CDCore.BroadcastReport(CDDispatchId.BUNDLE_FINISH_UPDATE_STEP);
    }

    /// <summary>
    /// If the method exits before the downloads start, the version file is left as it was; once the
    /// downloads have run, the file is rewritten whether they failed or not.
    /// </summary>
    IEnumerator UpdateAssetBundles(IAssetBundleConfig config)
    {
        TVersionsConfig tVersionsConfig = TemplateConfig.VersionsConfig();
        int latestAssetBundleVersion = tVersionsConfig.LatestAssetBundleVersion;

        // Changes the shared config, for example latest version 12 turns the folder F into v12F.
        // ProcessMasterVersion and the changelog URL below both read this prefixed value.
        config.ChangeLogFolder = "v" + latestAssetBundleVersion + config.ChangeLogFolder;

        m_UpdateError = false;

        var platform = PlatformUtil.GetPlatformForAssetBundles(Application.platform);

        // Read before the master check; the changelog requested is the one for this local version.
        int localVersion = GetLocalVersion();

        yield return ProcessMasterVersion(config);

        if (m_UpdateError)
        {
            yield break;
        }

        // Equal versions mean there is nothing to do, and the version file is not touched.
        if (localVersion == m_MasterVersion)
        {
            Debug.Log(String.Format("Up to date at version {0}", localVersion));
            yield break;
        }

        var env = AssetBundleConfig.Instance.EnvFolder;

        // For local version 3 the URL ends in DownloadUrl / ChangeLogFolder / env / platform / 3.
        string changelogUrl = Allalor.Igloo.AssetBundle.Util.CombinePath(AssetBundleConfig.Instance.DownloadUrl, config.ChangeLogFolder, env, platform, localVersion.ToString());

        var changeLogDownload = new TextDownload(changelogUrl);

        yield return changeLogDownload;

        if (changeLogDownload.HasError)
        {
            Debug.Log(string.Format("Error while getting changelog -> {0}", changeLogDownload.Error));
            m_UpdateError = true;
            yield break;
        }

        List<string> deleteList = new List<string>();
        List<string> downloadList = new List<string>();
        long downloadSize = 0;

        // Bad JSON, or a version string that Substring or int.Parse rejects, throws into the catch
        // below and becomes an update error.
        try
        {
            var bundlesVersionLog = JsonUtility.FromJson<VersionChangeLog>(changeLogDownload.Text);

            //Check App Version
            string bundlesMajorVersion = "0";
            string bundlesMinorVersion = "0";
            string appMajorVersion = "0";
            string appMinorVersion = "0";
            string appVersion = Application.version;

            //Major and Minor version of Application
            int firstDotIndex = appVersion.IndexOf(".", StringComparison.Ordinal);
            int lastDotIndex = appVersion.LastIndexOf(".", StringComparison.Ordinal);
            // With fewer than two dots the minor part is everything after the first dot; otherwise
            // it is the text between the first and last dots. For 1.4.2 the dots are at 1 and 3,
            // so the length is 3-1-1 = 1 and the minor is 4. For 2.10 the length is 4-1-1 = 2 and
            // the minor is 10.
            int minorVersionLength = (appVersion.Split('.').Length - 1)  < 2 ? (appVersion.Length - 1 - firstDotIndex) : (lastDotIndex - 1 - firstDotIndex);
            // A version with no dot gives firstDotIndex -1, so Substring(0, -1) throws.
            appMajorVersion = appVersion.Substring(0, firstDotIndex);
            appMinorVersion = appVersion.Substring(firstDotIndex + 1, minorVersionLength);

            //Major and Minor version of Bundle
            appVersion = bundlesVersionLog.mAppVersion;
            firstDotIndex = appVersion.IndexOf(".", StringComparison.Ordinal);
            lastDotIndex = appVersion.LastIndexOf(".", StringComparison.Ordinal);
            minorVersionLength = (appVersion.Split('.').Length - 1) < 2 ? (appVersion.Length - 1 - firstDotIndex) : (lastDotIndex - 1 - firstDotIndex);
            bundlesMajorVersion = appVersion.Substring(0, firstDotIndex);
            bundlesMinorVersion = appVersion.Substring(firstDotIndex + 1, minorVersionLength);

            // Stops when the bundles need a newer app: a higher major version, or the same major
            // with a higher minor. App 1.4 stops on bundles 1.5 and continues on bundles 1.3.
            if(int.Parse(bundlesMajorVersion) > int.Parse(appMajorVersion))
            {
                Debug.Log("Major version (" + int.Parse(appMajorVersion) + ") isn't greater than the one in asset bundle (" + int.Parse(bundlesMajorVersion) + ")");
                m_UpdateError = true;
                yield break;
            }

            if(int.Parse(bundlesMajorVersion) == int.Parse(appMajorVersion) && int.Parse(bundlesMinorVersion) > int.Parse(appMinorVersion))
            {
                Debug.Log("Minor version (" + int.Parse(appMinorVersion) + ") isn't greater than the one in asset bundle (" + int.Parse(bundlesMinorVersion) + ")");
                m_UpdateError = true;
                yield break;
            }

            deleteList.AddRange(bundlesVersionLog.mToDelete);
            // Bundles being updated are deleted along with the removed ones, then downloaded again
            // below.
            deleteList.AddRange(bundlesVersionLog.mToUpdate);

            //Manifest
            downloadList.Add(config.ManifestName + TemplateConfig.VersionsConfig().LatestAssetBundleVersion);
            downloadList.AddRange(bundlesVersionLog.mToUpdate);
            downloadList.AddRange(bundlesVersionLog.mNewBundles);

            downloadSize += bundlesVersionLog.mManifestSize;
            downloadSize += bundlesVersionLog.mUpdateSize;
            downloadSize += bundlesVersionLog.mNewBundlesSize;

            // On success this value is written to the version file at the end.
            localVersion = bundlesVersionLog.mLatestAssetBundlesVerion;
        }
        catch (Exception err)
        {
            Debug.Log(string.Format("Error while parsing changelog -> {0}", err.Message));
            m_UpdateError = true;
            yield break;
        }


        Debug.Log(string.Format("Download {0} bytes", downloadSize));

        string abFolder = Path.GetFullPath(Path.Combine(Application.persistentDataPath, config.AssetBundlesFolder));
        string abFolderPrefix = abFolder;
        // Adds a trailing separator so that a sibling folder such as Bundles2 does not pass a
        // prefix test against Bundles.
        if (!abFolderPrefix.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) &&
            !abFolderPrefix.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal))
        {
            abFolderPrefix += Path.DirectorySeparatorChar;
        }

        for (int i = 0; i < deleteList.Count; i++)
        {
            // GetFullPath resolves .. segments, so an entry like ../x ends up outside the folder
            // and is skipped below.
            string abFilePath = Path.GetFullPath(Path.Combine(abFolder, deleteList[i]));

            if (!abFilePath.StartsWith(abFolderPrefix, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("Skipping delete of '{0}' outside of asset bundles folder", deleteList[i]));
                continue;
            }

            if (File.Exists(abFilePath))
            {
                File.Delete(abFilePath);
            }
        }

        var updateProcess = new DownloadAssetBundleList(config, downloadList, OnDownloadFileComplete);

        yield return updateProcess;

        if (updateProcess.HasError)
        {
            Debug.Log(string.Format("Error while downloading update -> {0}", updateProcess.Error));
            m_UpdateError = true;
            // Writing 0 makes the next run request the changelog from version 0.
            localVersion = 0;
        }

        var localVersionPath = GetLocalVersionPath(config);

        // Deleted and then recreated, so the file holds only the new number.
        var versionFile = new FileInfo(localVersionPath);
        if (versionFile.Exists)
        {
            versionFile.Delete();
        }

        var writer = versionFile.CreateText();
        writer.Write(localVersion.ToString());
        writer.Close();
    }

    /// <summary>
    /// Sets m_UpdateError when the download fails, when the text is not an integer, or when the
    /// local version is above the master, for example local 7 against master 5. It reads the local
    /// version itself rather than taking the caller's copy.
    /// </summary>
    public IEnumerator ProcessMasterVersion(IAssetBundleConfig config)
    {
        var env = AssetBundleConfig.Instance.EnvFolder;

        int localVersion = GetLocalVersion();
        var platform = PlatformUtil.GetPlatformForAssetBundles(Application.platform);

        string masterVersionUrl = Allalor.Igloo.AssetBundle.Util.CombinePath(AssetBundleConfig.Instance.DownloadUrl,
                                                            config.ChangeLogFolder,
                                                            env,
                                                            platform,
                                                            config.CurrentVersionFileName);

        var versionDownload = new TextDownload(masterVersionUrl);
        yield return versionDownload;

        if (versionDownload.HasError)
        {
            Debug.Log(string.Format("Error while getting master version -> {0}", versionDownload.Error));
            m_UpdateError = true;
            yield break;
        }

        // TryParse writes straight into the field, so a failed parse leaves m_MasterVersion at 0.
        if (!int.TryParse(versionDownload.Text, out m_MasterVersion))
        {
            Debug.Log(string.Format("Error while getting master version -> invalid master version file", versionDownload.Text));
            m_UpdateError = true;
            yield break;
        }

        if (localVersion > m_MasterVersion)
        {
            Debug.Log(string.Format("Error, local version ({0}) is greater than master ({1})", localVersion, m_MasterVersion));
            m_UpdateError = true;
            yield break;
        }
    }

    private void OnDownloadFileComplete()
    {
    }

    public ILoadAsset<UnityEngine.Object> LoadAssetAsync(string bundleName, string assetName)
    {
        return LoadAssetAsync<UnityEngine.Object>(bundleName, assetName);
    }

    public ILoadAsset<T> LoadAssetAsync<T>(string bundleName, string assetName) where T : UnityEngine.Object
    {
        // The only difference from LoadAsset<T> is that true is passed as the third argument.
        return m_System.LoadAsset<T>(bundleName, assetName, true);
    }

    public ILoadAsset<UnityEngine.Object> LoadAsset(string bundleName, string assetName)
    {
        return LoadAsset<UnityEngine.Object>(bundleName, assetName);
    }

    public long GetDownloadSize(List<string> bundleName)
    {
        return m_System.GetDownloadSize(bundleName);
    }

    public ILoadAsset<T> LoadAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
    {
        return m_System.LoadAsset<T>(bundleName, assetName, false);
    }

    public IAssetList LoadAssetList(IEnumerable<IBundleAndAssetName> assets)
    {
        // Passes false explicitly, while LoadAssetListAsync calls the two-argument form.
        return m_System.LoadAssetList(assets, false);
    }

    public IAssetList LoadAssetListAsync(IEnumerable<IBundleAndAssetName> assets)
    {
        return m_System.LoadAssetList(assets);
    }

    public ILoadScene LoadSceneAsync(string bundleName, string levelName, bool isAdditive)
    {
        return m_System.LoadScene(bundleName, levelName, isAdditive);
    }

    public IAssetBundle PreloadAssetBundle(string bundleName)
    {
        return m_System.PreloadAssetBundle(bundleName);
    }

    public IPreloadBundleList PreloadAssetBundleList(IEnumerable<string> bundleNames)
    {
        return m_System.PreloadAssetBundleList(bundleNames);
    }

    public void AddVariant(string variantName)
    {
        m_System.AddVariant(variantName);
    }

    public IEnumerator WaitInitComplete()
    {
        // Yields one frame at a time until m_System exists and reports that initialization is
        // complete.
        while (m_System == null || !m_System.InitializationComplete)
        {
            yield return null;
        }
    }
    
    public int MasterVersion { get { return m_MasterVersion; }}
}
