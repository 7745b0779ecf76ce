using System;
using Newtonsoft.Json;

/// <summary>
/// Runtime data of a tutorial step. Its values are read through the template it was built from
/// (each kind of step casts Template to its own template class).
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialStep : DBase
{
    /// <summary>
    /// Used by Json.Net.
    /// </summary>
    public DTutorialStep()
    {
    }

    public DTutorialStep(TTutorialStep aTemplate) : base(aTemplate)
    {
    }

    private TTutorialStep StepTemplate
    {
        get { return (TTutorialStep)Template; }
    }

    public float StartDelay
    {
        get { return StepTemplate.StartDelay; }
    }

    public bool BlockInputs3D
    {
        get { return StepTemplate.BlockInputs3D; }
    }

    public bool BlockInputsUI
    {
        get { return StepTemplate.BlockInputsUI; }
    }
}
