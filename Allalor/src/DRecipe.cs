/*
 * Recipe data created from a TRecipe; it adds no state beyond what DBase keeps.
 */
using System;
using Newtonsoft.Json;

[Serializable]
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class DRecipe : DBase
{
    #region Variables

	#endregion

	#region Functions

	public DRecipe() { }

	public DRecipe(TRecipe aTemplate) : base(aTemplate)
	{

	}

	#endregion
}
