// Small replacement of NGUI's parts for this project, written from the callers (Copyright, MultiStartLabel,
// EquipItems, EquipRandomItem, UIEquipmentSlot); only the members they use.
using UnityEngine;

/// <summary>
/// A slot that shows an item. A click swaps the item held in hand with the slot's.
/// </summary>

public abstract class UIItemSlot : MonoBehaviour
{
	public UILabel label;

	static InvGameItem mDraggedItem;

	// Stand-in only: the item held in hand, so a test can give or read it.
	static public InvGameItem Held { get { return mDraggedItem; } set { mDraggedItem = value; } }

	abstract protected InvGameItem observedItem { get; }

	abstract protected InvGameItem Replace (InvGameItem item);

	void OnClick ()
	{
		mDraggedItem = Replace(mDraggedItem);
	}

	void Update ()
	{
		if (label != null)
		{
			InvGameItem item = observedItem;
			label.text = (item != null) ? item.name : "";
		}
	}
}
