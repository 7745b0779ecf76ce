/*
 * Gives one characteristic a minimum and a maximum cap value.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class TemplateStatCap
{
    [JsonProperty("Characteristic")]
    public ECharacteristic Characteristic;

    [JsonProperty("CapMin")]
    public float CapMin;

    [JsonProperty("CapMax")]
    public float CapMax;

    public TemplateStatCap()
    {
    }

    /// <summary>
    /// Stores both bounds as given; nothing checks that CapMin does not exceed CapMax.
    /// </summary>
    public TemplateStatCap(ECharacteristic aCharacteristic, float aCapMin, float aCapMax)
    {
        Characteristic = aCharacteristic;
        CapMin = aCapMin;
        CapMax = aCapMax;
    }
}
