using System;
using Newtonsoft.Json;

/// <summary>
/// Hangar settings section of the data (TemplateConfig.HangarConfig); shuttle builds are
/// productions (TProduction of type Hangar).
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class THangar : TBase
{
    public THangar()
    {
    }
}
