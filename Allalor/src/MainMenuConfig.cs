/*
 * Holds one main menu entry read from JSON, where the JSON keys differ from field names, such as
 * "TextId" for the text id and "IsSeparator" for a separator before the entry.
 */
using Newtonsoft.Json;

public class MainMenuConfig
{
    [JsonProperty("TextId")]
    public string ButtonTextLocId;

    [JsonProperty("Screen")]
    public EScreen ScreenToOpen;

    [JsonProperty("IsSeparator")]
    public bool IsSeparatorBefore;

    [JsonProperty("IsOpenUrl")]
    public bool IsOpenUrl;

    [JsonProperty("UrlToOpen")]
    public string UrlToOpen;

    [JsonProperty("DisplayIcon")]
    public bool DisplayIcon;

    [JsonProperty("IconIos")]
    public string IconIos;

    [JsonProperty("IconAndroid")]
    public string IconAndroid;
}
