/*
 * Defines a tutorial step template naming a grid template and an integer X/Y position on it.
 * CreateData wraps it in a DTutorialGatherIfNeedBe that returns each value from the template.
 */
using System;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTutorialGatherIfNeedBe : TTutorialStep
{
    [JsonProperty("grid")]
    public TemplateId Grid = new TemplateId(ETemplateType.Grid);

    /// <summary>
    /// X and Y come from the "xpos" and "ypos" keys and stay 0 when those keys are missing.
    /// </summary>
    [JsonProperty("xpos")]
    public int X;

    [JsonProperty("ypos")]
    public int Y;

    public override ITutorialStep CreateData()
    {
        return new TutorialGatherIfNeedBe(new DTutorialGatherIfNeedBe(this));
    }
}

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DTutorialGatherIfNeedBe : DTutorialStep
{
    public DTutorialGatherIfNeedBe()
    {
    }

    public DTutorialGatherIfNeedBe(TTutorialGatherIfNeedBe aTemplate) : base(aTemplate)
    {
    }

    public TemplateId Grid => ((TTutorialGatherIfNeedBe) Template).Grid;

    public int X => ((TTutorialGatherIfNeedBe) Template).X;

    public int Y => ((TTutorialGatherIfNeedBe) Template).Y;
}
