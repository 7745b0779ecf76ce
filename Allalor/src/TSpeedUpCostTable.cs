/*
 * JSON template holding a currency id and an interval function; opt-in serialization maps only the
 * two tagged fields.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class TSpeedUpCostTable : TBase
{
    [JsonProperty("MathIntervalFunctionCurrency")]
    public TemplateId Currency = new TemplateId();

    [JsonProperty("MathIntervalFunction")]
    public MathIntervalFunction MathIntervalFunction = new MathIntervalFunction();
}
