/*
 * Template carrying one camera limit type for a tutorial step. It is serialized under
 * "CameraLimitType" and turned into a runtime step by CreateData.
 */
using System;
using Allalor.Igloo.AssetBundleUtil;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;
using UnityEngine;

/// Configuration for tutorial camera limit
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialSetCameraLimit : TTutorialStep
{
    #region Fields

    /// <summary>
    /// If the JSON omits it, the field keeps the enum's default value.
    /// </summary>
    [JsonProperty("CameraLimitType")]
    public ECameraLimitType CameraLimitType;

    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialSetCameraLimit(
            new DTutorialSetCameraLimit(this));
    }

    #endregion
}
