using System;
using Newtonsoft.Json;

/// <summary>
/// Timed action of an older save version (a shuttle's rest after a mission). It has no completion
/// logic any more: the type stays so that old saves still load, and SaveConverterV3 removes its
/// actions.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ShuttleCooldownAction : BaseTimedAction
{
	public ShuttleCooldownAction()
	{
	}

	public ShuttleCooldownAction(TTimedAction aTimedActionTemplate) : base(aTimedActionTemplate)
	{
	}
}
