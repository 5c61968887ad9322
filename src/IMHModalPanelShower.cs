/*
 * Opens a modal screen loaded from Resources, puts the title into its first Text child, and can
 * hide its Close child. It then adds the given prefab inside the screen and returns that content.
 * The component form does the same on its button click, using serialized values.
 */
using Bravonex.Lib.Xkomachi;
using NovelData;
using ralviRen;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class IMHModalPanelShower : MonoBehaviour
{
	[SerializeField] private GameObject showingPanelPrefab;
	[SerializeField] private string title;
	[SerializeField] private bool hideClose = false;

	private static readonly string modalScreenPrefabPath = "IMHModalPanel";

	void Start()
	{
		this.GetComponent<Button>().onClick.AddListener(() => Show(this.showingPanelPrefab, this.title, this.hideClose));
	}

	public static GameObject Show(GameObject prefab, string title)
	{
		return Show(prefab, title, false);
	}

	public static GameObject Show(GameObject prefab, string title, bool hideClose)
	{
		var modalScreen = ralviRenRoot.Root.AddChild(Resources.Load<GameObject>(IMHModalPanelShower.modalScreenPrefabPath));
		modalScreen.GetComponentInChildren<Text>().text = title;
		if (hideClose)
		{
			// Requires a direct child named Close; otherwise the gameObject access throws.
			modalScreen.transform.FindChild("Close").gameObject.SetActive(false);
		}
		return modalScreen.AddChild(prefab);
	}
}
