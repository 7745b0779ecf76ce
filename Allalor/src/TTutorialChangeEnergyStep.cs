/*
 * Defines a tutorial step template that holds a shuttle template id and an integer quantity.
 * CreateData wraps the template in a DTutorialChangeEnergyStep, whose properties read straight
 * through to it, and passes that to a TutorialChangeEnergyStep.
 */
using System;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTutorialChangeEnergyStep : TTutorialStep
{
    [JsonProperty("ShuttleTemplate")]
    public TemplateId ShuttleTemplate = new TemplateId();

    [JsonProperty("Quantity")]
    public int Quantity;

    public override ITutorialStep CreateData()
    {
        return new TutorialChangeEnergyStep(new DTutorialChangeEnergyStep(this));
    }
}

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DTutorialChangeEnergyStep : DTutorialStep
{
    public DTutorialChangeEnergyStep()
    {
    }

    public DTutorialChangeEnergyStep(TTutorialChangeEnergyStep aTemplate) : base(aTemplate)
    {
    }

    public TemplateId ShuttleTemplate => ((TTutorialChangeEnergyStep) Template).ShuttleTemplate;

    /// <summary>
    /// The template stores an int and this widens it to float, so a Quantity of 5 reads as 5f.
    /// </summary>
    public float Quantity => ((TTutorialChangeEnergyStep) Template).Quantity;
}
