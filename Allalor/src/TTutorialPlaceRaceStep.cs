/*
 * Template for placing a race on a grid at X, Y. CreateData pairs a new DTutoriaPlaceRaceStep,
 * which reads these fields, with a TutorialPlaceRaceStep.
 */
using System;
using Allalor.Igloo.AssetBundleUtil;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;
using UnityEngine;

/// Tutorial step to place a race square on grid
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialPlaceRaceStep : TTutorialStep
{
    #region Fields

    [JsonProperty("xpos")]
    public int X;

    [JsonProperty("ypos")]
    public int Y;

    /// <summary>
    /// The defaults carry the Race and Grid template types with an empty id, so an unset entry
    /// keeps its type.
    /// </summary>
    [JsonProperty("raceid")]
    public TemplateId Race = new TemplateId(ETemplateType.Race, String.Empty);

    [JsonProperty("grid")]
    public TemplateId Grid = new TemplateId(ETemplateType.Grid, String.Empty);

    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialPlaceRaceStep(
            new DTutoriaPlaceRaceStep(this));
    }

    #endregion
}
