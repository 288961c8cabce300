using System;
using UnityEngine;

/// <summary>
/// Each equipment slot shows the item currently equipped in that inventory.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	/// <summary>
	/// Without equipment the slot shows empty.
	/// </summary>
	public InvEquipment equipment;    // Equipment the item should read from
	public InvBaseItem.Slot slot;     // Equipment slot that the item represents

	// Item currently stored in the slot
	protected override InvGameItem observedItem
	{ get { return (equipment != null) ? equipment.GetItem(slot) : null; } }

	// Want to change items? Simply pass the new item to the equipment. It will handle everything from there.
	protected override InvGameItem Replace (InvGameItem item)
	{
		// Without equipment the item is handed back unchanged and nothing is stored. Otherwise the
		// caller gets whatever equipment.Replace returns for this slot.
		return (equipment != null) ? equipment.Replace(slot, item) : item;
	}
}
