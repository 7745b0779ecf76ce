/*
 * Inventory data for a stackable item, exposing its template's stack maximum.
 */
using System;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DStackable : DItem
{
    public DStackable()
    {
    }

    public DStackable(TStackable aTemplate) : base(aTemplate)
    {
    }

    public int Max
    {
        // Not saved with the item; read from the template.
        get { return ((TStackable)Template).Max; }
    }
}
