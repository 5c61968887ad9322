/*
 * On click, opens a CGViewPanel under the root and gives it the serialized texture through
 * RawTexture, which starts the two-step fixed-then-scrollable viewing.
 */
using UnityEngine;

using uLU = ralviRen.ralviRenTools;

public class RawCGViewOpener : MonoBehaviour
{
	[SerializeField] Texture2D largeTexture;
	[SerializeField] GameObject cgViewPanelPrefab;
	
	void Start()
	{
		GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
			var panel = uLU.AddChild(ralviRen.ralviRenRoot.Root, cgViewPanelPrefab);
			panel.GetComponent<CGViewPanel>().RawTexture = largeTexture;
		});
	}
}
