// Small replacement of NGUI's parts for this project, written from the callers (Copyright, MultiStartLabel,
// EquipItems, EquipRandomItem, UIEquipmentSlot); only the members they use.
using UnityEngine;

static public class NGUITools
{
	/// <summary>
	/// Random integer from min to max, both included.
	/// </summary>
	static public int RandomRange (int min, int max)
	{
		if (min >= max) return min;
		return Random.Range(min, max + 1);
	}
}
