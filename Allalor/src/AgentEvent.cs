/*
 * Serializable Unity event carrying an Agent, so listeners can be assigned in the inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class AgentEvent : UnityEvent<Agent>
{
}
