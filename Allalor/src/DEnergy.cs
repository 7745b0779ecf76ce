/*
 * Inventory data for an energy item, exposing the colour set in its energy template.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DEnergy : DItem
{
    public DEnergy()
    {
    }

    public DEnergy(TEnergy aTemplate) : base(aTemplate)
    {
    }

    public Color Color
    {
        // Parsed on every read; a malformed hex string gives white.
        get { return ColorUtil.GetColor(((TEnergy)Template).Color); }
    }
}
