using System;
using Newtonsoft.Json;

/// <summary>
/// Objective task: Launch GoalCount probes.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTaskUseProbe : TBaseTask
{
    public TTaskUseProbe()
    {
    }
}
