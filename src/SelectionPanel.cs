/*
 * Builds one button per option under this panel and sets each button's text. Clicking any button
 * calls its option and destroys the whole panel. An option can be disabled when it is created or
 * later by its index.
 */
using System.Collections.Generic;
using Bravonex.Scenario;
using UnityEngine;
using ralviRen;

public class SelectionItem : MonoBehaviour {
	public UnityEngine.UI.Button button;
	public UnityEngine.UI.Text text;

	public void Disable() {
		// Only makes the button non-interactable; the item stays visible.
		button.interactable = false;
	}
}

public class SelectionPanel : MonoBehaviour {
	[SerializeField] private GameObject selectionItemPrefab;

	private List<GameObject> selectionItems = new List<GameObject>();
	
	public void CreateSelection(IEnumerable<Option> options) {
		foreach (var option in options) {
			var go = ralviRenTools.AddChild(gameObject, selectionItemPrefab);
			// Copied so that each click listener captures its own option.
			var _option = option;
			go.GetComponent<SelectionItem>().button.onClick.AddListener(() => {
				_option.Call();
				// The panel is destroyed after any choice, so each panel accepts only one
				// selection.
				Destroy(gameObject);
			});
			go.GetComponentInChildren<SelectionItem>().text.text = _option.Text;
			// A disabled option shows, but its button cannot be pressed.
			if (!_option.Enabled) go.GetComponent<SelectionItem>().Disable();
			
			selectionItems.Add(go);
		}
	}

	/// <summary>
	/// The index follows the order in which options were passed; an index outside the list throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public void DisableSelection(int index) {
		selectionItems[index].GetComponentInChildren<SelectionItem>().Disable();
	}
}
