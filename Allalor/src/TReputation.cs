/*
 * Reputation item template naming a race and a Power range, 0 to 0 by default. GenerateData rolls
 * Power once into a new DReputation.
 */
using Newtonsoft.Json;

[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TReputation : TItem
{
    #region Variables

    [JsonProperty("RaceId")]
    public TemplateId RaceId = new TemplateId(ETemplateType.Race, string.Empty);
    [JsonProperty("Power")]
    public Rint Power = new Rint(0, 0);

    #endregion

    #region Functions

    public override DItem GenerateData()
    {
        return new DReputation(this);
    }

    #endregion
}
