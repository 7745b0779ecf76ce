using UnityEngine.Events;

/// <summary>
/// UnityEvent subclass so events with an Agent argument can be serialized in the editor.
/// </summary>
public class AgentEvent : UnityEvent<Agent>
{
}
