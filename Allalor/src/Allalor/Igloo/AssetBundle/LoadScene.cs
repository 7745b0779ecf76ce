/*
 * Wraps a scene load that waits on its bundle. Calling Load, or reading IsDone, starts
 * SceneManager.LoadSceneAsync once the bundle is done, so yielding this instruction both polls and
 * starts the load. Errors come only from the bundle.
 */
using Allalor.Igloo.AssetBundle.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// Loads a scene held in a bundle: the scene load starts once the bundle is loaded.
	/// </summary>
	internal sealed class LoadScene : CustomYieldInstruction, ILoadScene
	{
		private readonly AssetBundleInstance bundle;
		private readonly string sceneName;
		private readonly LoadSceneMode mode;
		private AsyncOperation operation;

		public LoadScene(AssetBundleInstance bundle, string sceneName, LoadSceneMode mode)
		{
			this.bundle = bundle;
			this.sceneName = sceneName;
			this.mode = mode;
		}

		public ILoadScene Load()
		{
			StartWhenBundleReady();
			return this;
		}

		public string Error
		{
			get { return bundle.Error; }
		}

		public bool HasError
		{
			get { return bundle.HasError; }
		}

		public bool IsDone
		{
			get
			{
				StartWhenBundleReady();
				// A bundle error counts as done, so waiting coroutines stop even though the scene
				// never loads.
				return HasError || (operation != null && operation.isDone);
			}
		}

		public override bool keepWaiting
		{
			get { return !IsDone; }
		}

		public void Release(bool unloadScene)
		{
			// The scene is unloaded only if its load was started. The bundle reference is dropped
			// either way.
			if (unloadScene && operation != null)
			{
				SceneManager.UnloadSceneAsync(sceneName);
			}
			bundle.Unload();
		}

		private void StartWhenBundleReady()
		{
			// Checking operation keeps the scene load from starting twice.
			if (operation == null && bundle.IsDone)
			{
				operation = SceneManager.LoadSceneAsync(sceneName, mode);
			}
		}
	}
}
