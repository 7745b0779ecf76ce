using System;
using Newtonsoft.Json;

/// <summary>
/// Space map settings section of the data (TemplateConfig.SpacemapConfig); the travel and mission
/// costs are in TGlobalConfig.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TSpacemap : TBase
{
    public TSpacemap()
    {
    }
}
