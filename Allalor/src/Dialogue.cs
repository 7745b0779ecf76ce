/*
 * JSON-mapped dialogue data: a TDialogueConfig holds an ordered list of DialoguePart entries. Each
 * part gives the character's side, background ids, character image id, text localization ids and
 * title localization id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class TDialogueConfig : TBase
{
    [JsonProperty("DialogueParts")]
    public List<DialoguePart> DialogueParts = new List<DialoguePart>();

    public TDialogueConfig()
    {

    }


}

public class DialoguePart 
{
    public DialoguePart()
    {

    }

    [JsonProperty("IsLeft")]
    public bool IsCharacterAtLeft { get; set; }

    [JsonProperty("BgId")]
    public string BackgroundId { get; set; }

    [JsonProperty("BgIdSlice")]
    public string BackgroundIdSlice { get; set; }

    [JsonProperty("CharId")]
    public string CharacterImageId { get; set; }

    [JsonProperty("TextsId")]
    public List<string> TextLocIds { get; set; }

    [JsonProperty("TitleId")]
    public string TitleLocId { get; set; }
}
