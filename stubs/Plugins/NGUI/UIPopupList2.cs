// Stand-in for the game's NGUI drop-down list UIPopupList2: keeps the items and the selected index.
// The click message unfolds or folds it (onDropdownClicked / onDropdownFolded); while unfolded it holds
// a child per item, Entry0, Entry1, ..., each with a label showing its item, and a click on one picks
// it. Setting selection picks an item, shows it on textLabel, folds the list and sends functionName to
// eventReceiver (or its own object).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList2 : MonoBehaviour
{
	public List<string> items = new List<string>();
	public UILabel2 textLabel;
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	public Action onDropdownClicked;
	public Action onDropdownFolded;

	[SerializeField]
	private int mSelectedId;

	private bool isOpen;

	private List<GameObject> entries = new List<GameObject>();

	public int selectedId
	{
		get { return mSelectedId; }
	}

	public string selection
	{
		get { return 0 <= mSelectedId && mSelectedId < items.Count ? items[mSelectedId] : null; }
		set
		{
			int idx = items.IndexOf(value);
			if (idx < 0) return;
			mSelectedId = idx;
			if (textLabel != null) textLabel.text = value;
			if (isOpen) OnClick();
			if (string.IsNullOrEmpty(functionName)) return;
			GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
			receiver.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnClick()
	{
		isOpen = !isOpen;
		foreach (GameObject entry in entries) Destroy(entry);
		entries.Clear();
		for (int i = 0; isOpen && i < items.Count; i++)
		{
			GameObject entry = new GameObject("Entry" + i);
			entry.transform.SetParent(transform, false);
			entry.AddComponent<UILabel2>().text = items[i];
			UIButtonMessage button = entry.AddComponent<UIButtonMessage>();
			button.target = gameObject;
			button.functionName = "OnEntryPressed";
			entries.Add(entry);
		}
		Action callback = isOpen ? onDropdownClicked : onDropdownFolded;
		if (callback != null) callback();
	}

	void OnEntryPressed(GameObject entry)
	{
		selection = items[entries.IndexOf(entry)];
	}
}
