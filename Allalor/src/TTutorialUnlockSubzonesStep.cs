/*
 * Template listing subzone ids and zone ids with a ByZone flag. CreateData wraps it in a
 * DTutorialUnlockSubzonesStep for the runtime step.
 */
using System;
using System.Collections.Generic;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;

//Configures which subzones are locked at a given point in the tutorial
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialUnlockSubzonesStep : TTutorialStep
{
    [JsonProperty("ByZone")]
    public bool ByZone;

    /// <summary>
    /// Both lists start empty, not null.
    /// </summary>
    [JsonProperty("SubzoneIds")]
    public List<TemplateId> SubzoneIds = new List<TemplateId>();

    [JsonProperty("ZoneIds")]
    public List<TemplateId> ZoneIds = new List<TemplateId>();

    public override ITutorialStep CreateData()
    {
        return new TutorialUnlockSubzonesStep(new DTutorialUnlockSubzonesStep(this));
    }
}
