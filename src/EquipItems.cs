using UnityEngine;

/// <summary>
/// Example script showing how to add an entire inventory full of items at the beginning of the game.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			// Either get or create an equipment class
			InvEquipment eq = GetComponent<InvEquipment>();
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			// Exclusive upper bound for the integer Random.Range, giving qualities 0 to 11.
			int itemCount = 12;

			// Add each inventory item
			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int itemID = itemIDs[i];
				InvBaseItem bi = InvDatabase.FindByID(itemID);

				if (bi != null)
				{
					// Add the item to the list of persistent items
					InvGameItem item = new InvGameItem(itemID, bi);

					// Random quality and level values for each item.
					// Alternatively, this could be value scaled by the distance, or something else.
					item.quality = (InvGameItem.Quality)(Random.Range(0, itemCount));
					item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
					eq.Equip(item);
				}
				else
				{
					// Unknown IDs are logged and skipped, and the remaining items are still
					// equipped.
					Debug.LogWarning("Can't resolve the item ID of " + itemID);
				}
			}
		}
		// Removes only this component, even when no IDs were set, so the setup runs once.
		Destroy(this);
	}
}
