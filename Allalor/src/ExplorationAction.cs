using System;
using Newtonsoft.Json;

/// <summary>
/// Timed action of an older save version (the exploration of a subzone). It has no completion logic
/// any more: the type stays so that old saves still load, and SaveConverterV9 removes its actions.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ExplorationAction : BaseTimedAction
{
	public ExplorationAction()
	{
	}

	public ExplorationAction(TTimedAction aTimedActionTemplate) : base(aTimedActionTemplate)
	{
	}
}
