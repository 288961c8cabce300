using UnityEngine;

/// <summary>
/// Workaround script that's used to equip an item on object start. This script is designed to be run
/// just once and destroyed afterwards.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment eq = GetComponent<InvEquipment>();
			// Adds the equipment component when the object lacks one, so the items always have
			// somewhere to go.
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();
			// The integer Random.Range excludes its maximum, so quality is one of Quality values
			// 0-11.
			int qualityLevels = (int)InvGameItem.Quality._LastDoNotUse;

			// Go through all items and add them to the character's equipment
			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem bi = InvDatabase.FindByID(id);

				if (bi != null)
				{
					InvGameItem item = new InvGameItem(id, bi);
					item.quality = (InvGameItem.Quality)Random.Range(0, qualityLevels);
					item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
					eq.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + id);
			}
		}
		// Only this component is removed, even when there were no ids. Equipped items stay on the
		// InvEquipment.
		Destroy(this);
	}
}
