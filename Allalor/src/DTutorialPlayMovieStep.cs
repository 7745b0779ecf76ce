using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;

/// Runtime data object used for playing a movie in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialPlayMovieStep : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialPlayMovieStep()
    {
    }

    /// Default constructor
    public DTutorialPlayMovieStep(TTutorialPlayMovieStep aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// A plain string with no default, so it is null whenever the JSON omits "MovieId".
    /// </summary>
    public string MovieId
    {
        get { return ((TTutorialPlayMovieStep) Template).MovieId; }
    }

    #endregion
}
