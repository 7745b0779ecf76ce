/*
 * Defines a tutorial step template that holds a ByZone flag and two lists of template ids, one for
 * subzones and one for zones. CreateData wraps it in a DTutorialLockSubzonesStep.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTutorialLockSubzonesStep : TTutorialStep
{
    [JsonProperty("ByZone")]
    public bool ByZone;

    [JsonProperty("SubzoneIds")]
    public List<TemplateId> SubzoneIds = new List<TemplateId>();

    [JsonProperty("ZoneIds")]
    public List<TemplateId> ZoneIds = new List<TemplateId>();

    public override ITutorialStep CreateData()
    {
        return new TutorialLockSubzonesStep(new DTutorialLockSubzonesStep(this));
    }
}

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DTutorialLockSubzonesStep : DTutorialStep
{
    public DTutorialLockSubzonesStep()
    {
    }

    public DTutorialLockSubzonesStep(TTutorialLockSubzonesStep aTemplate) : base(aTemplate)
    {
    }

    /// <summary>
    /// The flag and both lists are exposed independently; nothing here clears or checks one list
    /// based on ByZone, and both start empty.
    /// </summary>
    public bool ByZone => ((TTutorialLockSubzonesStep) Template).ByZone;

    public List<TemplateId> SubzoneIds => ((TTutorialLockSubzonesStep) Template).SubzoneIds;

    public List<TemplateId> ZoneIds => ((TTutorialLockSubzonesStep) Template).ZoneIds;
}
