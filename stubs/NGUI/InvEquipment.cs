// Small replacement of NGUI's parts for this project, written from the callers (Copyright, MultiStartLabel,
// EquipItems, EquipRandomItem, UIEquipmentSlot); only the members they use.
using UnityEngine;

/// <summary>
/// The items worn, one per slot.
/// </summary>

public class InvEquipment : MonoBehaviour
{
	InvGameItem[] mItems;

	public InvGameItem[] equippedItems
	{
		get
		{
			if (mItems == null) mItems = new InvGameItem[System.Enum.GetValues(typeof(InvBaseItem.Slot)).Length - 1];
			return mItems;
		}
	}

	/// <summary>
	/// Puts the item into its base item's slot and returns the item it replaced.
	/// </summary>
	public InvGameItem Equip (InvGameItem item)
	{
		if (item == null || item.baseItem == null || item.baseItem.slot == InvBaseItem.Slot.None) return null;
		return Replace(item.baseItem.slot, item);
	}

	/// <summary>
	/// Puts the item (or nothing) into the slot and returns the previous one. An item that does not fit
	/// the slot is returned unchanged.
	/// </summary>
	public InvGameItem Replace (InvBaseItem.Slot slot, InvGameItem item)
	{
		if (slot == InvBaseItem.Slot.None) return item;
		if (item != null && (item.baseItem == null || item.baseItem.slot != slot)) return item;

		int index = (int)slot - 1;
		InvGameItem prev = equippedItems[index];
		mItems[index] = item;
		return prev;
	}

	public InvGameItem GetItem (InvBaseItem.Slot slot)
	{
		if (slot == InvBaseItem.Slot.None) return null;
		return equippedItems[(int)slot - 1];
	}
}
