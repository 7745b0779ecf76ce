using System;
using Newtonsoft.Json;

/// <summary>
/// The player's progress in the current live event, saved with the game (GameState "LEProgress",
/// by its concrete type) and dropped when the event ends.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class LiveEventProgress
{
}
