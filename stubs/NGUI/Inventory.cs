// Stand-in for NGUI's "Examples/Inventory" scripts: item databases, items, equipment by slot and the item slot widget base.
using System.Collections.Generic;
using UnityEngine;

public class InvBaseItem
{
    public enum Slot { None, Weapon, Shield, Body, Shoulders, Bracers, Boots, Trinket, _LastDoNotUse }

    public int id16;
    public string name;
    public Slot slot = Slot.None;
    public int minItemLevel = 1;
    public int maxItemLevel = 50;
}

public class InvGameItem
{
    public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary, _LastDoNotUse }

    public int baseItemID;
    public InvBaseItem baseItem;
    public Quality quality = Quality.Sturdy;
    public int itemLevel = 1;

    public InvGameItem(int id, InvBaseItem bi) { baseItemID = id; baseItem = bi; }

    public string name { get { return baseItem == null ? null : quality + " " + baseItem.name; } }
}

// A database of base items; an item's 32-bit id is (databaseID << 16) | id16.
public class InvDatabase : MonoBehaviour
{
    public int databaseID;
    public List<InvBaseItem> items = new List<InvBaseItem>();

    static readonly List<InvDatabase> all = new List<InvDatabase>();

    // The databases that have been enabled and are not destroyed.
    public static InvDatabase[] list { get { all.RemoveAll(d => d == null); return all.ToArray(); } }

    void OnEnable() { if (!all.Contains(this)) all.Add(this); }

    public static InvBaseItem FindByID(int id32)
    {
        int db = id32 >> 16, id = id32 & 0xFFFF;
        foreach (InvDatabase d in list)
            if (d.databaseID == db)
                foreach (InvBaseItem item in d.items)
                    if (item.id16 == id) return item;
        return null;
    }
}

// One item per slot.
public class InvEquipment : MonoBehaviour
{
    InvGameItem[] mItems = new InvGameItem[(int)InvBaseItem.Slot._LastDoNotUse - 1];

    // Puts the item in its own slot; returns what was there before (or the item itself if it cannot go there).
    public InvGameItem Equip(InvGameItem item)
    {
        if (item == null || item.baseItem == null) return item;
        if (item.baseItem.slot == InvBaseItem.Slot.None)
        {
            Debug.LogWarning("Can't equip \"" + item.name + "\" because it doesn't specify an item slot");
            return item;
        }
        return Replace(item.baseItem.slot, item);
    }

    // Stores the item (null empties the slot) and returns the previous one; an item of another slot is handed back.
    public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
    {
        int i = (int)slot - 1;
        if (i < 0 || i >= mItems.Length) return item;
        if (item != null && item.baseItem != null && item.baseItem.slot != slot) return item;
        InvGameItem prev = mItems[i];
        mItems[i] = item;
        return prev;
    }

    public InvGameItem GetItem(InvBaseItem.Slot slot)
    {
        int i = (int)slot - 1;
        return (i >= 0 && i < mItems.Length) ? mItems[i] : null;
    }
}

// Base of the slot widgets: clicking swaps the slot's item with the one in hand; the label shows the item.
public abstract class UIItemSlot : MonoBehaviour
{
    public UILabel label;
    static InvGameItem mDraggedItem;

    protected abstract InvGameItem observedItem { get; }
    protected abstract InvGameItem Replace(InvGameItem item);

    void OnClick() { mDraggedItem = Replace(mDraggedItem); }

    void Update()
    {
        if (label == null) return;
        InvGameItem item = observedItem;
        label.text = item != null ? item.name : "";
    }
}
