// Small replacement of NGUI's parts for this project, written from the callers (Copyright, MultiStartLabel,
// EquipItems, EquipRandomItem, UIEquipmentSlot); only the members they use.
using UnityEngine;

/// <summary>
/// One instance of a database item, with its own quality and level.
/// </summary>

[System.Serializable]
public class InvGameItem
{
	public enum Quality
	{
		Ruined,
		Shabby,
		Chipped,
		Used,
		Plain,
		Solid,
		Fine,
		Honed,
		Superb,
		Runed,
		Heroic,
		Mythic,
	}

	int mBaseItemID;
	InvBaseItem mBaseItem;

	public Quality quality = Quality.Plain;
	public int itemLevel = 1;

	public InvGameItem (int id, InvBaseItem bi) { mBaseItemID = id; mBaseItem = bi; }

	public int baseItemID { get { return mBaseItemID; } }

	public InvBaseItem baseItem { get { return mBaseItem; } }

	/// <summary>
	/// The base item's name with the quality in front, e.g. "Fine Sword".
	/// </summary>
	public string name { get { return (mBaseItem == null) ? null : quality.ToString() + " " + mBaseItem.name; } }
}
