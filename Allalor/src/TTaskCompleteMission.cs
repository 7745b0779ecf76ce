using System;
using Newtonsoft.Json;

/// <summary>
/// Objective task: Complete GoalCount missions.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTaskCompleteMission : TBaseTask
{
    public TTaskCompleteMission()
    {
    }
}
