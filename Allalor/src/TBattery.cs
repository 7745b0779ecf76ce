/*
 * Battery template whose energy range DBattery rolls from; it defaults to Rint(1, 1).
 */
using System;
using Newtonsoft.Json;


[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class TBattery : TBase
{
    [JsonProperty("energyRestored")]
    public Rint EnergyRestored = new Rint(1, 1);


    public TBattery()
    {

    }
}
