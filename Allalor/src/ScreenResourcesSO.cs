using UnityEngine;

/// <summary>
/// The resources asset a ScreenData points at (ScreenData.ScreenResources). No code of the game
/// reads anything from it.
/// </summary>
public class ScreenResourcesSO : ScriptableObject
{
}
