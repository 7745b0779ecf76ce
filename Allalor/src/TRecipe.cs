/*
 * Recipe template listing input lots, dismantle output lots and one output lot. Each GetTItem
 * helper resolves a lot's TemplateId through TemplateConfig.GetItem. The indexed helpers need an
 * index inside In or DismantleResult, since the list throws otherwise.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TRecipe : TBase
{
    #region Variables

	[JsonProperty("In")]
	public List<TemplateItemLot> In =  new List<TemplateItemLot>();
	[JsonProperty("DismantleResult")]
	public List<TemplateItemLot> DismantleResult =  new List<TemplateItemLot>();
	[JsonProperty("Out")]
	public TemplateItemLot Out = new TemplateItemLot();

	#endregion

	#region Functions

	public DRecipe GenerateData()
	{
		return new DRecipe(this);
	}

	public TItem GetTItemOut()
	{
		return TemplateConfig.GetItem(Out.TemplateId.Id);
	}

	public TItem GetTItemIn(int aIndex)
	{
		return TemplateConfig.GetItem(In[aIndex].TemplateId.Id);
	}

	public TItem GetTItemDismantleResult(int aIndex)
	{
		return TemplateConfig.GetItem(DismantleResult[aIndex].TemplateId.Id);
	}

	#endregion
}
