using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;

/// Runtime data object used for playing a sound in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialPlaySound : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialPlaySound()
    {
    }

    /// Default constructor
    public DTutorialPlaySound(TTutorialPlaySound aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Stays null when the JSON omits "SoundItemName", since the template field has no initializer.
    /// </summary>
    public string SoundItemName
    {
        get { return ((TTutorialPlaySound) Template).SoundItemName; }
    }

    #endregion
}
