/*
 * Builds a static backlog of at most 100 items, from the current index back in time, with the
 * oldest at the top and the newest at the bottom. After one frame of layout, it measures the items
 * and pads the layout so that short logs sit at the bottom and the newest item ends a fixed
 * distance from the bottom.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using ralviRen;

using Bravonex;

public class PastOnlyBacklogScrollViewController : MonoBehaviour {
	
	[SerializeField]
	private GameObject backlogItemPrefab;

	[SerializeField]
	private float messageHeightFixer;

	private BacklogManager backlogManager;

	private void Awake() {
		backlogManager = MultiLanguageNovelController.Instance.CallBacklog();
	}

	private void OnDestroy() {
		backlogManager.Close();
	}
	
	IEnumerator Start() {
		RectTransform content = this.GetComponent<ScrollRect>().content;

		List<GameObject> trueBackLogItems = new List<GameObject>();
		
		// With a current index of 250, items 250 down to 151 are shown; a negative index shows
		// none.
		for (int i = 0; i <= backlogManager.CurrentLog.CurrentIndex && i < 100; i++) { // 言語ごとの差をなんとかするコードな気持ち、後は100行までにしたので、それも
			BacklogManager.Item backLogItem = backlogManager.CurrentLog.Item(backlogManager.CurrentLog.CurrentIndex - i);
			GameObject newBackLogItem = content.gameObject.AddChild(backlogItemPrefab);
			// Each older item goes above the ones already added, so trueBackLogItems[0] holds the
			// newest item.
			newBackLogItem.transform.SetAsFirstSibling();

			// !!難:名前と本文は配置可能な余白分縦に並ぶようにしてた!!
			string body = backLogItem.Text.Replace("\\n", "\r\n"); // Unity5用の対応
			if (string.IsNullOrEmpty(backLogItem.Speaker)) {
				newBackLogItem.GetComponent<Text>().text = body;
			} else {
				newBackLogItem.GetComponent<Text>().text = backLogItem.Speaker + "\r\n" + body;
			}
			trueBackLogItems.Add(newBackLogItem);
		}

		// Waits a frame so that the layout has sized each item before heights are read.
		yield return 0;
		
		// なんちゃって下揃え
		if (trueBackLogItems.Count() != 0) {
			// Three items 100 high with a spacing of 10 measure 320; in a view 500 high the top
			// padding becomes 180.
			float messagesHeight = trueBackLogItems.Select(item => item.GetComponent<RectTransform>().rect.height).Sum() + ((trueBackLogItems.Count() - 1) * content.GetComponent<VerticalLayoutGroup>().spacing);
			if (messagesHeight < this.GetComponent<RectTransform>().rect.height) {
				var padding = content.GetComponent<VerticalLayoutGroup>().padding;
				padding.top = Mathf.FloorToInt(this.GetComponent<RectTransform>().rect.height - messagesHeight);
				content.GetComponent<VerticalLayoutGroup>().padding = padding;
			}
			float newestItemHeight = trueBackLogItems.First().GetComponent<RectTransform>().rect.height;
			var padding2 = content.GetComponent<VerticalLayoutGroup>().padding;
			// With messageHeightFixer at 200 and a newest item 120 high, the bottom padding is 80.
			padding2.bottom = Mathf.FloorToInt(this.messageHeightFixer - newestItemHeight);
			content.GetComponent<VerticalLayoutGroup>().padding = padding2;
		}
		
		foreach (GameObject trueItem in trueBackLogItems) {
			trueItem.transform.SetParent(content.transform);
		}
	}
}
