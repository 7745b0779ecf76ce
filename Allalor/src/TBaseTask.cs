using System;
using Newtonsoft.Json;

[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class TBaseTask : TBase
{
	[JsonProperty( "goalCount" )]
	public int GoalCount;
	
	[JsonProperty( "detail" )]
	public TemplateId Detail = new TemplateId();
	
	
	public TBaseTask()
	{
	}
	
	
	/**
	 * Get Detail template, can be null if there is no detail specified.
	 */
	public TTaskDetail GetDetailTemplate()
	{
		if( Detail != null )
		{
			return TemplateConfig.GetTaskDetail( Detail.Id );
		}
		return null;
	}
	
	
	/// <summary>
	/// Wraps a fresh data object built from this template.
	/// </summary>
	public virtual BaseTask CreateTask()
	{
		return new BaseTask( new DBaseTask( this ) );
	}
}
