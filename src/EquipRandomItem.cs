using UnityEngine;

/// <summary>
/// Example script showing how to add an item to the UI inventory.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Get a random item from the first database
		System.Collections.Generic.List<InvBaseItem> items = InvDatabase.list[0].items;
		// With an empty list, Random.Range would return 0 and the indexer would throw.
		if (items.Count == 0) return;
		// Exclusive upper bound, giving qualities 0 to 11.
		int itemCount = 12;
		int index = Random.Range(0, items.Count);
		InvBaseItem bi = items[index];

		// Turn it into a game item
		InvGameItem gi = new InvGameItem(index, bi);
		gi.quality = (InvGameItem.Quality)Random.Range(0, itemCount);
		gi.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);

		// Equip the item
		equipment.Equip(gi);
	}
}
