/*
 * Spawns a tutorial shuttle on the space map, either at once or after the space map scene loads.
 * Execute spawns only when the scene named by TUTORIAL_SPACEMAP_SCENE_NAME is both loaded and
 * active; otherwise OnReport spawns on the RESOURCE_SCENE_LOADED report for that scene. Spawning
 * builds or reuses the inventory shuttle, attaches it to its subzone, sends the UI where to show
 * it and finishes the step. m_Spawned prevents a second spawn.
 */
using UnityEngine;

public class TutorialSpawnShipStep : TutorialStep<DTutorialSpawnShipStep>
{
    #region Constructor
    public TutorialSpawnShipStep(DTutorialSpawnShipStep aTemplate) : base(aTemplate)
    {
    }
    #endregion

    #region Fields

    /// <summary>
    /// Set by BuildShuttle; once true, later scene-load reports no longer spawn.
    /// </summary>
    private bool m_Spawned;
    private Shuttle m_Shuttle;

    public static readonly string TUTORIAL_SPACEMAP_SCENE_NAME = "SpaceMap";

    #endregion

    #region methods

    public override void Execute()
    {
        base.Execute();

        // Spawning the ship in SpaceMap Scene is required right now because the SpaceMap Scene will load later on.
        // If we load directly the SpaceMap Scene, we won't need anymore to handle this case
        if (Manager.Resource.IsSceneLoaded(TUTORIAL_SPACEMAP_SCENE_NAME) && IsSceneActive(TUTORIAL_SPACEMAP_SCENE_NAME))
        {
            SpawnShuttle();
        }
    }

    private bool IsSceneActive(string aSceneName)
    {
        var activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        // Strips the folder prefix so the names compare equal, for example "Scenes/SpaceMap"
        // becomes "SpaceMap".
        string sceneName = activeScene.name.Replace("Scenes/", string.Empty);
        return sceneName == aSceneName;
    }

    private void SpawnShuttle()
    {
        BuildShuttle();
        SendShuttleSpawnToUi();
        NotifyCurrentStepFinished();
    }

    private void BuildShuttle()
    {
        m_Spawned = true;

        var shuttleData = (DShuttle)TemplateConfig.GetShuttle(Data.ShuttleTemplate.Id).GenerateData();
        shuttleData.SubZoneId = m_Data.SubZoneTemplate.Id;

        var spawnSubzone = Manager.SpaceMap.GetSubZone(shuttleData.SubZoneId);

        // An inventory item with the template id is reused when it is a Shuttle; otherwise,
        // including when TryGetItem returns null, a new one is created from shuttleData.
        m_Shuttle = Manager.Inventory.TryGetItem(Data.ShuttleTemplate.Id, true) as Shuttle ?? Manager.Inventory.Create(shuttleData) as Shuttle;
        spawnSubzone.Shuttle = m_Shuttle;
    }

    private void SendShuttleSpawnToUi()
    {
        if (!m_Data.SpawnByZone)
        {
            // Data.PositionX maps to x and Data.PositionY to z, with y fixed at 0, so (3, 7) gives
            // Vector3(3, 0, 7).
            Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SPACEMAP_SPAWN_SHUTTLE_BY_POSITION, m_Shuttle, new Vector3(Data.PositionX, 0f, Data.PositionY));
        }
        else
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SPACEMAP_SPAWN_SHUTTLE_BY_SUBZONE, m_Shuttle, m_Data.SubZoneTemplate.Id);
        }
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);

        CDDispatchId dispatchId = aCDDispatch.m_DispatchID;

        if (dispatchId == CDDispatchId.RESOURCE_SCENE_LOADED)
        {
            var loadedScene = ((ResourceManager.LoadedScene)aCDDispatch.m_Params[0]);

            // Only the loaded scene's name is checked here, not the active-scene condition that
            // Execute uses.
            if (!m_Spawned)
            {
                if (loadedScene.SceneInfo.sceneName == TUTORIAL_SPACEMAP_SCENE_NAME)
                {
                    SpawnShuttle();
                }
            }
        }
    }
    #endregion
}
