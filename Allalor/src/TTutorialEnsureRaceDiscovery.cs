/*
 * Defines a tutorial step template naming one race template and a flag read from "minLevel1Rep".
 * CreateData wraps it in a DTutorialEnsureRaceDiscovery that reads both values from the template.
 */
using System;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTutorialEnsureRaceDiscovery : TTutorialStep
{
    /// <summary>
    /// Defaults to a Race-typed id with an empty Id string until the JSON supplies "raceid".
    /// </summary>
    [JsonProperty("raceid")]
    public TemplateId Race = new TemplateId(ETemplateType.Race);

    /// <summary>
    /// The C# name spells out Reputation, but the data key stays "minLevel1Rep".
    /// </summary>
    [JsonProperty("minLevel1Rep")]
    public bool MinLevel1Reputation;

    public override ITutorialStep CreateData()
    {
        return new TutorialEnsureRaceDiscovery(new DTutorialEnsureRaceDiscovery(this));
    }
}

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DTutorialEnsureRaceDiscovery : DTutorialStep
{
    public DTutorialEnsureRaceDiscovery()
    {
    }

    public DTutorialEnsureRaceDiscovery(TTutorialEnsureRaceDiscovery aTemplate) : base(aTemplate)
    {
    }

    public TemplateId Race => ((TTutorialEnsureRaceDiscovery) Template).Race;

    public bool MinLevel1Reputation => ((TTutorialEnsureRaceDiscovery) Template).MinLevel1Reputation;
}
