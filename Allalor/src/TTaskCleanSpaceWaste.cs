using System;
using Newtonsoft.Json;

/// <summary>
/// Objective task: Clean GoalCount space waste nodes.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTaskCleanSpaceWaste : TBaseTask
{
    public TTaskCleanSpaceWaste()
    {
    }
}
