// Small replacement of NGUI's parts for this project, written from the callers (Copyright, MultiStartLabel,
// EquipItems, EquipRandomItem, UIEquipmentSlot); only the members they use.
using UnityEngine;

/// <summary>
/// An item as the database describes it: which slot it fits and its range of levels.
/// </summary>

[System.Serializable]
public class InvBaseItem
{
	public enum Slot
	{
		None,
		Weapon,
		Shield,
		Body,
		Shoulders,
		Bracers,
		Boots,
		Trinket,
	}

	public int id;
	public string name;
	public Slot slot = Slot.None;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
}
