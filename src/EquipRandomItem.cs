/*
 * Equips a randomly built item on each click: it picks a base from the first database's item list,
 * rolls a random quality and level, and hands the item to the linked equipment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		List<InvBaseItem> bases = InvDatabase.list[0].items;
		// Without this check, Random.Range(0, 0) would return 0 and bases[0] would throw.
		if (bases.Count == 0) return;

		int qualityLevels = (int)InvGameItem.Quality._LastDoNotUse;

		// Select a random item
		int index = UnityEngine.Random.Range(0, bases.Count);
		InvBaseItem bi = bases[index];

		// Create a new item
		InvGameItem item = new InvGameItem(index, bi);
		item.quality = (InvGameItem.Quality)UnityEngine.Random.Range(0, qualityLevels);
		item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);

		// Immediately equip the item
		equipment.Equip(item);
	}
}
