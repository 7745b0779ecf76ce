/*
 * Task data that copies its goal count from a TBaseTask template, serializes Amount separately and
 * resolves its detail template on demand.
 */
using System;
using Newtonsoft.Json;


[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class DBaseTask : DBase
{
    [JsonProperty( "goalCount" )]
    public int GoalCount;

    [JsonProperty("amount")]
    public int Amount;

    public DBaseTask()
    {
    }


    public DBaseTask( TBaseTask aTemplate )
        : base( aTemplate )
    {
        GoalCount = aTemplate.GoalCount;
    }


    public TTaskDetail Detail
    {
        get
        {
            return ((TBaseTask) Template).GetDetailTemplate();
        }
    }
}
