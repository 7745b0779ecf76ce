/*
 * Waits for the grid manager, taking it at once if it already exists or else through Starter's
 * OnManagerInited event, then unsubscribes and destroys its own game object.
 */
using UnityEngine;

public class DebugGridSpawner : MonoBehaviour
{

	// Use this for initialization
	private void Start()
	{
		if (Manager.Grid != null)
		{
			OnManagerInited(Manager.Grid);
		}
		else
		{
			Starter.OnManagerInited += OnManagerInited;
		}
	}

	private void OnManagerInited(AbstractManager aManager)
	{
		Starter.OnManagerInited -= OnManagerInited;
		GridManager pGridManager = aManager as GridManager;

		if (pGridManager != null)
		{
		}

		Destroy(gameObject);
	}
}
