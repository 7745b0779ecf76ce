/*
 * Template for a play movie step whose MovieId is kept as a plain string, not a TemplateId.
 */
using System;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// Configuration for tutorial play movie step
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialPlayMovieStep : TTutorialStep
{
    #region Fields

    /// <summary>
    /// Has no default, so it is null when the JSON omits "MovieId".
    /// </summary>
    [JsonProperty("MovieId")]
    public string MovieId;

    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialPlayMovieStep(
            new DTutorialPlayMovieStep(this));
    }

    #endregion
}
