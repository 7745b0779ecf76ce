using System;
using UnityEngine.Events;

/// <summary>
/// Click event of a race button; it passes the button.
/// </summary>
[Serializable]
public class ButtonRaceEvent : UnityEvent<ButtonRace>
{
}
