using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;
using UnityEngine;


/// Runtime data object used for setting camera limit
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialSetCameraLimit : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialSetCameraLimit()
    {
    }

    /// Default constructor
    public DTutorialSetCameraLimit(TTutorialSetCameraLimit aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Interface

    public ECameraLimitType CameraLimitType
    {
        // An absent "CameraLimitType" key leaves the enum at its zero value, whichever member that
        // is.
        get { return ((TTutorialSetCameraLimit) Template).CameraLimitType; }
    }

    #endregion
}
