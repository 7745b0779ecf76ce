/*
 * Container template listing fixed equipable slot ids, chance-based slots and a dismantle recipe
 * id, from which DContainer rolls its slots.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TypeReferences;

[Serializable]
[JsonObject( MemberSerialization.OptIn )]
[Beebyte.Obfuscator.Skip]
public class TContainer : TItem
{
	[JsonProperty( "equipableSlots" )]
	public List<TemplateId> EquipableSlots = new List<TemplateId>();
	
	[JsonProperty( "slots" )]
	public List<TemplateEquipableSlot> Slots = new List<TemplateEquipableSlot>();
	
	[JsonProperty( "dismantleRecipeId" )]
	public TemplateId DismantleRecipeId = new TemplateId(ETemplateType.Recipe,  string.Empty );
	
	
	public TContainer()
	{
		// Keeps a class type already set by the base constructor. Derived constructors such as
		// TCharacteristic's run after this one and can replace it.
		if( ClassTypeReference == null )
		{
			ClassTypeReference = typeof(BaseContainerEquipable);
		}
	}
	
	
	public override DItem GenerateData()
	{
		return new DContainer( this );
	}
}
