/*
 * Defines a tutorial step template that holds a list of item lots. CreateData wraps it in a
 * DTutorialEnsureItemQuantity, which returns that list to a TutorialEnsureItemQuantity.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTutorialEnsureItemQuantity : TTutorialStep
{
    [JsonProperty("itemlots")]
    public List<TemplateItemLot> ItemLots = new List<TemplateItemLot>();

    public override ITutorialStep CreateData()
    {
        return new TutorialEnsureItemQuantity(new DTutorialEnsureItemQuantity(this));
    }
}

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DTutorialEnsureItemQuantity : DTutorialStep
{
    public DTutorialEnsureItemQuantity()
    {
    }

    public DTutorialEnsureItemQuantity(TTutorialEnsureItemQuantity aTemplate) : base(aTemplate)
    {
    }

    /// <summary>
    /// Returns the template's own list, not a copy, so changes made through it alter the template's
    /// lots.
    /// </summary>
    public List<TemplateItemLot> ItemLots => ((TTutorialEnsureItemQuantity) Template).ItemLots;
}
