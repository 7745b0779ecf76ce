/*
 * Defines a tutorial step template naming a grid template and an X/Y cell on it, with the same
 * keys as the gather step. CreateData wraps it in a DTutorialMaxProductionsAtPosStep that reads
 * each value back from the template.
 */
using System;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTutorialMaxProductionsAtPosStep : TTutorialStep
{
    [JsonProperty("grid")]
    public TemplateId Grid = new TemplateId(ETemplateType.Grid);

    /// <summary>
    /// Read from "xpos" and "ypos"; a missing key leaves the coordinate at 0, which points at the
    /// grid's first column or row.
    /// </summary>
    [JsonProperty("xpos")]
    public int X;

    [JsonProperty("ypos")]
    public int Y;

    public override ITutorialStep CreateData()
    {
        return new TutorialMaxProductionsAtPosStep(new DTutorialMaxProductionsAtPosStep(this));
    }
}

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DTutorialMaxProductionsAtPosStep : DTutorialStep
{
    public DTutorialMaxProductionsAtPosStep()
    {
    }

    public DTutorialMaxProductionsAtPosStep(TTutorialMaxProductionsAtPosStep aTemplate) : base(aTemplate)
    {
    }

    public TemplateId Grid => ((TTutorialMaxProductionsAtPosStep) Template).Grid;

    public int X => ((TTutorialMaxProductionsAtPosStep) Template).X;

    public int Y => ((TTutorialMaxProductionsAtPosStep) Template).Y;
}
