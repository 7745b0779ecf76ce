/*
 * ScriptableObject that parses an assigned JSON text asset into BuildInfoData, returning a
 * default-constructed BuildInfoData when no file is assigned.
 */
using UnityEngine;

using Newtonsoft.Json;

public class BuildInfoConfig : ScriptableObject
{
    #region Fields

    [SerializeField]
    private TextAsset m_BuildJsonFile;
    #endregion

    #region ...tors

    #endregion

    #region Main Methods

    #endregion

    #region Public Methods

    public BuildInfoData GetBuildInfoData()
    {
        if (m_BuildJsonFile == null)
        {
            return new BuildInfoData();
        }
        // Parses the text again on every call; nothing is cached here.
        return JsonConvert.DeserializeObject<BuildInfoData>(m_BuildJsonFile.text);
    }

    #endregion

    #region Event Handler

    #endregion

    #region Helper

    #endregion
}
