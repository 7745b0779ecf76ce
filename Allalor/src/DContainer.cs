/*
 * Equipable container data whose slot list is rolled once from its TContainer template. The
 * dismantle recipe id is read from the template when asked.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TypeReferences;

[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class DContainer : DItem
{
	[JsonProperty( "slots" )]
	public List<EquipableSlot> Slots;
	

	public DContainer()
	{
	}
	
	
	public DContainer( TContainer aTemplate ) : base( aTemplate )
	{		
		// When the template has no random slot list, Slots stays null and the fixed equipable
		// slots below are skipped as well.
		if( aTemplate.Slots != null )
		{
			List<EquipableSlot> tempSlotList = new List<EquipableSlot>();

			for( int i = 0; i < aTemplate.Slots.Count; i++ )
			{
				// With Chance 0.3, the slot is kept when the roll in [0,1] is at most 0.3, about
				// 30 percent of the time. A Chance of 0 always skips the slot.
				if( aTemplate.Slots[i].Chance != 0 && UnityEngine.Random.Range( 0f, 1f ) <= aTemplate.Slots[i].Chance )
				{
					tempSlotList.Add( new EquipableSlot( aTemplate.Slots[i].Category ) );
				}
			}

            for (int i = 0; i < aTemplate.EquipableSlots.Count; i++)
            {
                tempSlotList.Add(new EquipableSlot(aTemplate.EquipableSlots[i].GetTemplate<TItem>()));
            }

            Slots = new List<EquipableSlot>( tempSlotList );

        }
	}
	
	
	public string DismantleRecipeId
	{
		get { return ((TContainer) this.Template).DismantleRecipeId.Id; }
	}
}
