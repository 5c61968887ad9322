/*
 * Runs the gallery scene. It fades in from white, then wires three tab buttons. Each click
 * disables only the clicked button, replaces the current panel under panelRoot with a new instance
 * of that tab's prefab, and hooks the panel's size callback. The character tab is clicked in code
 * at start so it shows first. When a panel reports its size, panelRoot's height is recomputed from
 * it. The title button fades out to white and then loads the Title scene.
 */
using System;
using NovelData;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class GallerySceneController : MonoBehaviour
{
	[SerializeField] private GameObject characterPanelPrefab;
	[SerializeField] private GameObject cgPanelPrefab;
	[SerializeField] private GameObject moviePanelPrefab;
	[SerializeField] private GameObject panelRoot;
	[SerializeField] private Button characterButton;
	[SerializeField] private Button cgButton;
	[SerializeField] private Button movieButton;

	private GameObject currentPanel;

	void Start()
	{
		ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.white)
			.SkipOnClick().FadeIn(2f);

		Action<Button, GameObject> addButtonTrigger = (Button button, GameObject prefab) =>
		{
			button.onClick.AddListener(() =>
			{
				// The clicked tab becomes non-interactable and the other two are re-enabled, so
				// the open tab cannot be clicked again.
				characterButton.interactable = button != characterButton;
				cgButton.interactable = button != cgButton;
				movieButton.interactable = button != movieButton;

				if (currentPanel != null) Destroy(currentPanel);
				currentPanel = panelRoot.AddChild(prefab);
				// Every tab prefab must carry a GalleryPanelBase component, or this line throws.
				currentPanel.GetComponent<GalleryPanelBase>().onSizeFixed = ChangeNoteSizeWithDelay;
			});
		};
		addButtonTrigger(characterButton, characterPanelPrefab);
		addButtonTrigger(cgButton, cgPanelPrefab);
		addButtonTrigger(movieButton, moviePanelPrefab);

		// Invoking the event runs the listener above directly, so the character panel is open and
		// its button disabled on entry.
		characterButton.onClick.Invoke();
	}

	void ChangeNoteSizeWithDelay()
	{
		var vector = panelRoot.GetComponent<RectTransform>().sizeDelta;
		var height = currentPanel.GetComponent<RectTransform>().rect.height;
		// Rounds the panel height up to a multiple of 65, then adds 360. For example, height 200
		// gives floor(3.07)=3, then (3+1)*65=260, and 260+360=620. An exact multiple still gains a
		// step: 130 gives (2+1)*65+360=555.
		vector.y = (Mathf.FloorToInt(height / 65f) + 1f) * 65f + 360;
		panelRoot.GetComponent<RectTransform>().sizeDelta = vector;
	}

	public void OnTitleButton()
	{
		ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.white)
			.SkipOnClick()
			.OnFadingFinish(() => Application.LoadLevel("Title"))
			.FadeOut(2f);
	}
}
