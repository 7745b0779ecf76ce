using System;
using Newtonsoft.Json;

/// <summary>
/// An offer paid through the store; UnifiedId is the store product's id.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTransactionIAP : TTransaction
{
    [JsonProperty("UnifiedId")]
    public string UnifiedId = string.Empty;

    public TTransactionIAP()
    {
    }
}
