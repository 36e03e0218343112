// Small replacement of NGUI's parts for this project, written from the callers (Copyright, MultiStartLabel,
// EquipItems, EquipRandomItem, UIEquipmentSlot); only the members they use.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of items. Every live database is in the static list, and FindByID searches them all.
/// </summary>

public class InvDatabase : MonoBehaviour
{
	static List<InvDatabase> mList = new List<InvDatabase>();

	public List<InvBaseItem> items = new List<InvBaseItem>();

	/// <summary>
	/// The live databases; one whose object is gone without OnDestroy (a scene unloaded) is dropped.
	/// </summary>
	static public List<InvDatabase> list { get { mList.RemoveAll(d => d == null); return mList; } }

	void Awake () { if (!mList.Contains(this)) mList.Add(this); }

	void OnDestroy () { mList.Remove(this); }

	static public InvBaseItem FindByID (int id)
	{
		List<InvDatabase> dbs = list;

		for (int i = 0; i < dbs.Count; ++i)
		{
			List<InvBaseItem> items = dbs[i].items;
			for (int b = 0; b < items.Count; ++b)
				if (items[b] != null && items[b].id == id) return items[b];
		}
		return null;
	}
}
