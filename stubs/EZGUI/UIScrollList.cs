// Stand-in for the EZ GUI library: the scroll list (keeps its items, children of the list) and the list item container.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public List<GameObject> items = new List<GameObject>();	// stand-in only: the items, in order

	public void AddItem(GameObject item)
	{
		item.transform.parent = transform;
		items.Add(item);
	}

	// destroy: the items' objects are destroyed too
	public void ClearList(bool destroy)
	{
		if (destroy)
			foreach (GameObject item in items)
				Destroy(item);
		items.Clear();
	}
}

public class UIListItemContainer : MonoBehaviour
{
}
