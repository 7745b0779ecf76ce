using System;
using UnityEngine.Events;

/// <summary>
/// Click event of an agent reveal button; it passes the button.
/// </summary>
[Serializable]
public class ButtonAgentRevealEvent : UnityEvent<ButtonAgentReveal>
{
}
