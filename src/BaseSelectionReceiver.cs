/*
 * Opens the novel's selection panel whenever a choice comes up. Start waits for the controller's
 * novel, then subscribes OnSelection, which builds a SelectionPanel from the offered options.
 */
using Bravonex.Scenario;
using NovelUI;
using System.Collections;
using System.Collections.Generic;
using ralviRen;
using UnityEngine;

public class BaseSelectionReceiver : MonoBehaviour {

	[SerializeField]
	protected GameObject selectionPanelPrefab;
	[SerializeField]
	protected BaseNovelController novelController;

	private IEnumerator Start() {
		// Novel can still be null on the first frames, so this polls once per frame before
		// subscribing.
		while (novelController.Novel == null)
			yield return 0;
		this.novelController.Novel.OnSelectStart += OnSelection;
	}

	protected virtual void OnNovelStart(NovelManager novel) {
	}

	protected virtual void OnSelection(IEnumerable<Option> options) {
		// While skipping, the gatekeeper is pressed before the panel is built.
		if (novelController.Novel.IsSkipping)
			NovelProceedingGatekeeper.Instance.OnPress();
		// The panel is parented under the novel controller's object.
		var panel = ralviRenTools.AddChild(novelController.gameObject, selectionPanelPrefab);
		panel.GetComponent<SelectionPanel>().CreateSelection(options);
	}
}
