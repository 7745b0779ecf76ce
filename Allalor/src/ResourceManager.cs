using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Allalor.Igloo.AssetBundleUtil;
using UnityEngine.SceneManagement;
using Allalor.Igloo.AssetBundle.Actions;
using System.IO;

/// <summary>
/// Tracks a single scene loaded through LoadSceneAsync and a dictionary of loaded assets keyed by
/// bundle and asset name.
/// </summary>
public class ResourceManager : AbstractManager
{
    /// <summary>
    /// Struct to store the loaded asset (this encapsulate the bundle loading logic)
    /// <para>also store the persistency information for the asset (persistent asset are not release during <see cref="ReleaseLoadedResource(AssetBundleAndAssetName, bool)"/>).</para>
    /// </summary>
    public struct LoadedAsset
    {
        /// <summary>
        /// asset load hanle (loaded asset + bundle loading logic)
        /// </summary>
        private ILoadAsset<Object> m_LoadAsset;

        /// <summary>
        /// determin if this asset should be automatically released durring <see cref="ReleaseLoadedResource(AssetBundleAndAssetName, bool)"/> operation.
        /// </summary>
        private bool m_Persistent;

        /// <summary>
        /// ctor
        /// </summary>
        public LoadedAsset( ILoadAsset<Object> aLoadAsset, bool aPersistent )
        {
            m_LoadAsset = aLoadAsset;
            m_Persistent = aPersistent;
        }

        /// <summary>
        /// Asset load hanle
        /// </summary>
        public ILoadAsset<Object> LoadAsset { get { return m_LoadAsset; } }

        /// <summary>
        /// Check if Asset is pesistent
        /// </summary>
        public bool IsPersistent { get { return m_Persistent; } }
    }

    /// <summary>
    /// struct to store current loaded scene (this one is mono as we cannot have multiple scene loaded at the same time) + scene data that cam be used durring <see cref="LoadSceneAsync(AssetBundleAndSceneName, bool)"/>
    /// </summary>
    public struct LoadedScene
    {
        /// <summary>
        /// scene load handle
        /// </summary>
        private ILoadScene m_LoadScene;

        /// <summary>
        /// scene info
        /// </summary>
        private AssetBundleAndSceneName m_SceneInfo;

        /// <summary>
        /// ctor
        /// </summary>
        public LoadedScene(ILoadScene aLoadScene, AssetBundleAndSceneName aSceneInfo)
        {
            m_LoadScene = aLoadScene;
            m_SceneInfo = aSceneInfo;
        }

        /// <summary>
        /// scene load handle
        /// </summary>
        public ILoadScene LoadScene { get { return m_LoadScene; } }

        /// <summary>
        /// scene info 
        /// </summary>
        public AssetBundleAndSceneName SceneInfo { get { return m_SceneInfo; } }
    }

    /// <summary>
    /// the currently loaded additive scene.
    /// </summary>
    private LoadedScene m_LoadedAdditiveScene;

    /// <summary>
    /// the list of all currently loaded assets
    /// <para>destinguished from the <see cref="IAssetBundle"/> and <see cref="ILoadAsset{TAsset}"/></para>
    /// </summary>
    private Dictionary<AssetBundleAndAssetName, LoadedAsset> m_LoadedAssets = new Dictionary<AssetBundleAndAssetName, LoadedAsset>();

    /// <summary>
    /// Returns a copy of the struct. When nothing is loaded, or after UnloadPreviousScene, it is
    /// the default value with a null LoadScene.
    /// </summary>
    public LoadedScene CurrentLoadedScene
    {
        get
        {
            return m_LoadedAdditiveScene;
        }
    }


    public override void Register()
    {
        Manager.Resource = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, new object[] { this.gameObject.name });
    }

    public override IEnumerator Init()
    {
        yield return base.Init();
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, new object[] { "ResourceManager" });
    }


    public LoadedAsset GetLoadedAsset(AssetBundleAndAssetName aBundleAndAssetName)
    {
        // Throws KeyNotFoundException for an asset that is not loaded, so check IsResourceLoaded
        // first.
        return m_LoadedAssets[aBundleAndAssetName];
    }

    public bool IsSceneLoaded(AssetBundleAndSceneName aSceneName)
    {
        return IsSceneLoaded(aSceneName.sceneName);
    }

    public bool IsSceneLoaded(string aSceneName)
    {
        // Compares only the scene name. The bundle name in the scene info plays no part.
        return m_LoadedAdditiveScene.SceneInfo.sceneName == aSceneName;
    }

    public void UnloadPreviousScene()
    {
        // The null check makes a second call, or a call with no scene loaded, do nothing.
        if (m_LoadedAdditiveScene.LoadScene != null)
        {
            m_LoadedAdditiveScene.LoadScene.Release(true);
            // Reset to the default so IsSceneLoaded and later calls no longer refer to the
            // released handle.
            m_LoadedAdditiveScene = new LoadedScene();
        }
    }

    /// <summary>
    /// Operation consisting in loading an additive scene (suitable to use as a <see cref="CustomYieldInstruction"/>)
    /// <para>used to load an additive scene (be aware than ithe ResourceManager only support one loaded additive scene at a time at the moment [no queue])</para>
    /// </summary>
    public IEnumerator LoadSceneAsync(AssetBundleAndSceneName aSceneInfo, bool aIsAdditive)
    {
        ILoadScene loadScene = null;
        // Scenes are loaded under a "Scenes/" prefix: sceneName "Map" loads "Scenes/Map". The load
        // always uses Additive mode.
        string fullSceneName = "Scenes/" + aSceneInfo.sceneName;
        var asyncOp = SceneManager.LoadSceneAsync(fullSceneName, LoadSceneMode.Additive);
        loadScene = new SceneManagerLoadScene(fullSceneName, asyncOp);

        // Suspends until the AsyncOperation reports isDone, through keepWaiting.
        yield return loadScene;

        // Overwrites the tracked scene without releasing the previous handle. Call
        // UnloadPreviousScene first if the old scene must be unloaded.
        m_LoadedAdditiveScene = new LoadedScene(loadScene, aSceneInfo);
        // Broadcast after the field is set, so listeners that read CurrentLoadedScene see the new
        // scene.
        Manager.CDCore.BroadcastReport(CDDispatchId.RESOURCE_SCENE_LOADED, new object[] { m_LoadedAdditiveScene });
    }

    /// <summary>
    /// scene manager api wrapper for delocalized asset bundle, standardize its behaviour and encapsulate it
    /// </summary>
    private class SceneManagerLoadScene : CustomYieldInstruction, ILoadScene
    {
        private AsyncOperation m_AsyncOperation;
        private string m_SceneName;

        public SceneManagerLoadScene(string aSceneName, AsyncOperation aAsyncOperation)
        {
            m_SceneName = aSceneName;
            m_AsyncOperation = aAsyncOperation;
        }

        public string Error
        {
            get
            {
                // Always empty, and HasError is always false, so load failures are never reported
                // through this wrapper.
                return string.Empty;
            }
        }

        public bool HasError
        {
            get
            {
                return false;
            }
        }

        public bool IsDone
        {
            get { return m_AsyncOperation.isDone; }
        }

        public void Release( bool unloadScene )
        {
            if (unloadScene)
            {
                // Unloads by the prefixed name used at load time. Release(false) does nothing.
                SceneManager.UnloadScene(m_SceneName);
            }
        }

        public override bool keepWaiting
        {
            get { return !IsDone; }
        }
    }

    /// <summary>
    /// Operation consisting in loading a custom asset from an <see cref="ILoadedBundle"/> (suitable to use as a <see cref="CustomYieldInstruction"/>)
    /// <para>used to load a single asset from a bundle whatever it is a scene additive or not.</para>
    /// </summary>
    public IEnumerator LoadAssetAsync(AssetBundleAndAssetName aAssetInfo, bool aPersistent = false)
    {
        // Already-loaded keys are skipped. Dictionary.Add throws on a duplicate key.
        if (!IsResourceLoaded(aAssetInfo))
        {
            AssetBundleManager assetBundleManager = Manager.AssetBundleManager;
            ILoadAsset<UnityEngine.Object> loadAsset = assetBundleManager.LoadAsset(aAssetInfo.bundleName, aAssetInfo.assetName);

            yield return loadAsset;

            // Persistency is fixed at the first load. Later calls with a different aPersistent do
            // not change it.
            LoadedAsset newAsset = new LoadedAsset(loadAsset, aPersistent);

            if (IsResourceLoaded(aAssetInfo))
                loadAsset.Release();
            else
                m_LoadedAssets.Add(aAssetInfo, newAsset);
        }
    }

    /// <summary>
    /// Search is incoming AssetBundleResource is already loaded to keep it reference, instead of loading it again
    /// </summary>
    /// <param name="aSearchRes">AssetBundleResource in which to seach if it was already loaded</param>
    /// <returns>Boolean whether aSearchRes is in m_LoadedAssets</returns>
    public bool IsResourceLoaded(AssetBundleAndAssetName aSearchRes)
    {
        return m_LoadedAssets.ContainsKey(aSearchRes);
    }

    /// <summary>
    /// This method releases a loaded resource. Persistent resources are only released with bBypassPersistency true
    /// </summary>
    /// <param name="aInfo">AssetBundleResource which asset to release.</param>
    /// <param name="aBypassPersistency">If set to true, this resource gets released even if its marked as persistent</param>
    public void ReleaseLoadedResource(AssetBundleAndAssetName aInfo, bool aBypassPersistency = false)
    {
        // Unknown keys are ignored. Persistent assets stay loaded unless aBypassPersistency is
        // true.
        if (IsResourceLoaded(aInfo))
        {
            LoadedAsset loadedAsset = GetLoadedAsset(aInfo);

            if (!loadedAsset.IsPersistent || aBypassPersistency)
            {
                loadedAsset.LoadAsset.Release();
                m_LoadedAssets.Remove(aInfo);
            }
        }
    }

    /// <summary>
    /// Operation consisting in download a file to a speciefic directory (suitable to use as a <see cref="CustomYieldInstruction"/>)
    /// </summary>
    public IEnumerator DownloadFile(string aFile, string aUrl, string aTargetDir)
    {
        // The URL and the target path are plain concatenations, so aUrl and aTargetDir need their
        // trailing separators ("cache/" + "a.txt").
        WWW www = new WWW(aUrl + aFile);
        yield return www;

        // On failure only a warning is logged and no file is written.
        if (www != null && www.isDone && www.error == null)
        {
            // FileMode.Create overwrites any existing file of the same name.
            FileStream file = new FileStream(aTargetDir + aFile, FileMode.Create);
            file.Write(www.bytes, 0, www.bytes.Length);
            file.Close();
        }
        else
        {
            Debug.LogWarning("Unable to download file " + aFile);
        }
    }
}
