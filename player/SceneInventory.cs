// Scene "inventory", the NGUI inventory example: an item database (scene data), a character with
// InvEquipment + EquipItems (item ids equipped on Start), an EquipRandomItem button and one
// UIEquipmentSlot per equipment slot.
using System.Collections.Generic;
using UnityEngine;

public static class SceneInventory
{
    /// <summary>
    /// Each row becomes one InvBaseItem whose id is its row index, so Sword is 0, Chain Mail 3 and
    /// Boots 6. The slot text must match a Slot name exactly, and both levels must be integer text,
    /// or Build throws.
    /// </summary>
    static readonly string[][] Items =
    {
        // name, slot, min level, max level
        new[] { "Sword", "Weapon", "1", "10" },
        new[] { "Axe", "Weapon", "5", "20" },
        new[] { "Kite Shield", "Shield", "1", "15" },
        new[] { "Chain Mail", "Body", "3", "25" },
        new[] { "Pauldrons", "Shoulders", "2", "12" },
        new[] { "Bracers", "Bracers", "1", "8" },
        new[] { "Boots", "Boots", "1", "10" },
        new[] { "Ring", "Trinket", "10", "30" },
    };

    public static void Build()
    {
        Camera cam = SceneKit.MainCamera("Main Camera", null);
        cam.transform.position = new Vector3(0, 0, -10);

        InvDatabase db = SceneKit.Make("ItemDatabase", null, typeof(InvDatabase)).GetComponent<InvDatabase>();
        db.databaseID = 0;
        // A new list replaces whatever the component held, so the database holds exactly the rows
        // of Items.
        db.items = new List<InvBaseItem>();
        for (int i = 0; i < Items.Length; i++)
        {
            InvBaseItem item = new InvBaseItem();
            item.id16 = i;
            item.name = Items[i][0];
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that Slot does
            // not define.
            item.slot = (InvBaseItem.Slot)System.Enum.Parse(typeof(InvBaseItem.Slot), Items[i][1]);
            item.minItemLevel = int.Parse(Items[i][2]);
            item.maxItemLevel = int.Parse(Items[i][3]);
            db.items.Add(item);
        }

        GameObject character = SceneKit.Make("Character", null, typeof(InvEquipment), typeof(EquipItems));
        // These ids are row indices of Items: Sword, Chain Mail and Boots.
        character.GetComponent<EquipItems>().itemIDs = new[] { 0, 3, 6 };
        // The button and every slot below get this one InvEquipment instance.
        InvEquipment eq = character.GetComponent<InvEquipment>();

        Transform ui;
        SceneKit.UIRoot(out ui);
        GameObject panel = SceneKit.Panel("PanelInventory", ui);
        // With a null target, Button skips Wire, so this button has no onClick delegate.
        GameObject random = SceneKit.Button("EquipRandomItem", panel.transform, "Equip random item", null, null);
        random.AddComponent<EquipRandomItem>().equipment = eq;
        // Every Slot value except None gets its own slot object, so adding a Slot value adds a
        // slot.
        foreach (InvBaseItem.Slot slot in System.Enum.GetValues(typeof(InvBaseItem.Slot)))
        {
            if (slot == InvBaseItem.Slot.None) continue;
            GameObject s = SceneKit.Make("Slot " + slot, panel.transform, typeof(BoxCollider));
            UILabel label = SceneKit.Label("Label", s.transform, "");
            UIEquipmentSlot es = s.AddComponent<UIEquipmentSlot>();
            es.equipment = eq;
            es.slot = slot;
            es.label = label;
        }
    }
}
