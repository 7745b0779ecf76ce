using System;
using Newtonsoft.Json;

/// <summary>
/// Template of a tutorial step. Each kind of step derives from it and builds its runtime step,
/// wrapping its data, in CreateData.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public abstract class TTutorialStep : TBase
{
    /// <summary>
    /// Seconds between the step's Setup (input blocked) and its Execute.
    /// </summary>
    [JsonProperty("StartDelay")]
    public float StartDelay;

    /// <summary>
    /// Whether 3D (world) input stays blocked while the step runs.
    /// </summary>
    [JsonProperty("BlockInputs3D")]
    public bool BlockInputs3D;

    /// <summary>
    /// Whether UI input stays blocked while the step runs.
    /// </summary>
    [JsonProperty("BlockInputsUI")]
    public bool BlockInputsUI;

    public abstract ITutorialStep CreateData();
}
