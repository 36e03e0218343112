// Small replacement of NGUI's parts for this project, written from the callers (Copyright, MultiStartLabel,
// EquipItems, EquipRandomItem, UIEquipmentSlot); only the members they use.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
	public float alpha = 1f;
}
