/*
 * Root JSON object for the game configuration; with opt-in serialization, only the three
 * properties tagged JsonProperty are read or written, each under its given key.
 */
using System;
using Newtonsoft.Json;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class GameConfig
{
    [JsonProperty("templateConfig")]
    public SpilTemplateConfig TemplateConfig { get; set; }

    [JsonProperty("TGlobalConfig")]
    public TGlobalConfig TGlobalConfig { get; set; }

    [JsonProperty("TVersionsConfig")]
    public TVersionsConfig TVersionConfig { get; set; }
}
