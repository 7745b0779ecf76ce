using System;
using Newtonsoft.Json;

/// <summary>
/// Timed action of an older save version (the tension between two neighbouring races on a grid). It
/// has no completion logic any more: the type stays so that old saves still load, and
/// SaveConverterV2 removes its actions.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class GridRaceTensionAction : BaseTimedAction
{
	public GridRaceTensionAction()
	{
	}

	public GridRaceTensionAction(TTimedAction aTimedActionTemplate) : base(aTimedActionTemplate)
	{
	}
}
